/*
 * Saves the frames held in ChrStudio's shared static list to a project file and rebuilds that list
 * from one, with BinaryWriter and BinaryReader working on the same field order. Both methods catch
 * any exception, show it in a message box and return false. On success they set
 * ChrStudio.ProjectName from the file name, which MainForm shows in its title.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Blocdetector
{
	/// <summary>
	/// A project file: the marker "ChrStudio", the frame count, then for each frame its name, its
	/// Source and Conversion as PNG bytes and its Data, each byte block after its length (0 when absent).
	/// </summary>
	public static class Files
	{
		public static bool SaveAsBin(string filepath)
		{
			try
			{
				using(BinaryWriter writer = new BinaryWriter(File.Create(filepath)))
				{
					// Write(string) stores a length prefix before the characters, which is the
					// form ReadString in LoadBinary expects.
					writer.Write("ChrStudio");
					writer.Write(ChrStudio.frames.Count);
					foreach(FrameSCII frame in ChrStudio.frames)
					{
						writer.Write(frame.Name);
						WriteBytes(writer, ChrStudio.imageToByteArray(frame.Source));
						WriteBytes(writer, ChrStudio.imageToByteArray(frame.Conversion));
						WriteBytes(writer, frame.Data);
					}
				}
			}
			catch(Exception ex) { MessageBox.Show(ex.Message, "SaveAsBin error",MessageBoxButtons.OK,MessageBoxIcon.Error);return false;}

			// Reached only when the whole file was written, so a failed save keeps the earlier
			// project name.
			ChrStudio.ProjectName = Path.GetFileNameWithoutExtension(filepath);
			return true;
		}

		static void WriteBytes(BinaryWriter writer, byte[] bytes)
		{
			// A null image or Data is stored as length 0, which LoadBinary treats as absent and so
			// leaves that field unset.
			if(bytes == null) bytes = new byte[0];
			writer.Write(bytes.Length);
			writer.Write(bytes);
		}

		public static bool LoadBinary(string filepath)
		{
			try
			{
				using(BinaryReader reader = new BinaryReader(File.OpenRead(filepath)))
				{
					// The marker is checked before FramesInit, so a file that is not a project
					// leaves the current frames in place.
					if(reader.ReadString() != "ChrStudio") throw new InvalidDataException(Path.GetFileName(filepath) + " is not a ChrStudio project");

					// Frames are cleared first; an exception partway through leaves only the
					// frames read so far.
					ChrStudio.FramesInit();
					int count = reader.ReadInt32();
					for(int i=0; i<count; i++)
					{
						// C# evaluates arguments left to right, so the name is read before the
						// Source length and bytes, matching the write order.
						ChrStudio.AddFrame(reader.ReadString(), ChrStudio.byteArrayToImage(reader.ReadBytes(reader.ReadInt32())));
						byte[] conversion = reader.ReadBytes(reader.ReadInt32());
						// Index i works only because the list was emptied above, so the frame just
						// added is the i-th one.
						if(conversion.Length > 0) ChrStudio.SetConversion(i, ChrStudio.byteArrayToImage(conversion));
						byte[] data = reader.ReadBytes(reader.ReadInt32());
						if(data.Length > 0) ChrStudio.frames[i].Data = data;
					}
				}
			}
			catch(Exception ex) { MessageBox.Show(ex.Message, "LoadBinary error",MessageBoxButtons.OK,MessageBoxIcon.Error);return false;}

			ChrStudio.ProjectName = Path.GetFileNameWithoutExtension(filepath);
			return true;
		}
	}
}
