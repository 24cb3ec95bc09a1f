using System;
using System.Collections;
using System.IO;
using System.Text;

namespace ViewerControls
{
    /// <summary>
    /// Writes the notes tags (XPTitle 40091 ... XPSubject 40095) into a JPEG file's Exif block
    /// without touching the picture data. It does LosslessRewriter's job where GDI+ leaves the
    /// property items out of saved JPEG files (libgdiplus under Mono): a new first IFD (the old
    /// entries, the notes replaced) is appended to the Exif block, so every other offset in it
    /// stays valid; a file without Exif gets a new Exif block after its JFIF header.
    /// </summary>
    internal static class ExifNotesWriter
    {
        private const int TYPE_BYTE = 1;

        public static void Write(string path, int[] tags, string[] texts)
        {
            byte[] file = File.ReadAllBytes(path);
            if (file.Length < 4 || file[0] != 0xFF || file[1] != 0xD8)
                throw new IOException("Not a JPEG file.");

            // the Exif segment (APP1 "Exif\0\0"), else the place after SOI and APP0
            int pos = 2, insertAt = 2, exifStart = -1, exifLength = 0;
            while (pos + 4 <= file.Length && file[pos] == 0xFF && file[pos + 1] != 0xDA)
            {
                int length = (file[pos + 2] << 8) | file[pos + 3];
                if (file[pos + 1] == 0xE0)
                    insertAt = pos + 2 + length;
                if (file[pos + 1] == 0xE1 && length >= 16 && Encoding.ASCII.GetString(file, pos + 4, 6) == "Exif\0\0")
                {
                    exifStart = pos;
                    exifLength = length;
                    break;
                }
                pos += 2 + length;
            }

            byte[] tiff;
            if (exifStart >= 0)
            {
                tiff = new byte[exifLength - 8];
                Array.Copy(file, exifStart + 10, tiff, 0, tiff.Length);
            }
            else
                tiff = new byte[] { (byte)'I', (byte)'I', 42, 0, 0, 0, 0, 0 };
            bool little = tiff[0] == 'I';

            // the entries of the first IFD by tag (a TIFF IFD lists its tags in ascending order)
            SortedList entries = new SortedList();
            int next = 0;
            int ifd = (int)Read(tiff, 4, 4, little);
            if (ifd != 0)
            {
                int count = (int)Read(tiff, ifd, 2, little);
                for (int i = 0; i < count; i++)
                {
                    byte[] entry = new byte[12];
                    Array.Copy(tiff, ifd + 2 + 12 * i, entry, 0, 12);
                    entries[(int)Read(entry, 0, 2, little)] = entry;
                }
                next = (int)Read(tiff, ifd + 2 + 12 * count, 4, little);
            }

            MemoryStream data = new MemoryStream();
            data.Write(tiff, 0, tiff.Length);
            for (int i = 0; i < tags.Length; i++)
            {
                // UTF-16 text, an empty note as one null character (as LosslessRewriter stores it)
                byte[] value = Encoding.Unicode.GetBytes(texts[i].Length == 0 ? "\0" : texts[i]);
                byte[] entry = new byte[12];
                Write(entry, 0, 2, tags[i], little);
                Write(entry, 2, 2, TYPE_BYTE, little);
                Write(entry, 4, 4, value.Length, little);
                if (value.Length <= 4)
                    Array.Copy(value, 0, entry, 8, value.Length);
                else
                {
                    if (data.Length % 2 == 1)
                        data.WriteByte(0);
                    Write(entry, 8, 4, data.Length, little);
                    data.Write(value, 0, value.Length);
                }
                entries[tags[i]] = entry;
            }
            if (data.Length % 2 == 1)
                data.WriteByte(0);

            int newIfd = (int)data.Length;
            byte[] number = new byte[4];
            Write(number, 0, 2, entries.Count, little);
            data.Write(number, 0, 2);
            foreach (byte[] entry in entries.Values)
                data.Write(entry, 0, 12);
            Write(number, 0, 4, next, little);
            data.Write(number, 0, 4);
            tiff = data.ToArray();
            Write(tiff, 4, 4, newIfd, little);
            if (tiff.Length + 8 > 0xFFFF)
                throw new IOException("The Exif block of the file is full.");

            // the file again, its Exif segment replaced (or added)
            MemoryStream output = new MemoryStream();
            int cut = (exifStart >= 0) ? exifStart : insertAt;
            int rest = (exifStart >= 0) ? exifStart + 2 + exifLength : insertAt;
            output.Write(file, 0, cut);
            output.WriteByte(0xFF);
            output.WriteByte(0xE1);
            output.WriteByte((byte)((tiff.Length + 8) >> 8));
            output.WriteByte((byte)(tiff.Length + 8));
            output.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
            output.Write(tiff, 0, tiff.Length);
            output.Write(file, rest, file.Length - rest);
            File.WriteAllBytes(path, output.ToArray());
        }

        private static long Read(byte[] buffer, int offset, int size, bool little)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
                value |= (long)buffer[offset + (little ? i : size - 1 - i)] << (8 * i);
            return value;
        }

        private static void Write(byte[] buffer, int offset, int size, long value, bool little)
        {
            for (int i = 0; i < size; i++)
                buffer[offset + (little ? i : size - 1 - i)] = (byte)(value >> (8 * i));
        }
    }
}
