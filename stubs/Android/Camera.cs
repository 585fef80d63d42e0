// Stands in for the phone's camera: what is held before it becomes one grey frame, a Data Matrix label drawn by ZXing.Net or a PGM picture.
using System;
using System.IO;
using System.Text;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;

namespace Xamarin.Forms.Platform.Android
{
    static class Camera
    {
        const int Module = 6;
        const int Border = 40;

        /// <summary>A frame: the PGM file if "what" names one, else a Data Matrix label that encodes "what".</summary>
        public static LuminanceSource Frame(string what)
        {
            if (what.EndsWith(".pgm", StringComparison.OrdinalIgnoreCase) && File.Exists(what))
                return ReadPgm(what);
            BitMatrix matrix = new DataMatrixWriter().encode(what, BarcodeFormat.DATA_MATRIX, 0, 0);
            int width = matrix.Width * Module + 2 * Border;
            int height = matrix.Height * Module + 2 * Border;
            var pixels = new byte[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 255;
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y])
                        for (int dy = 0; dy < Module; dy++)
                            for (int dx = 0; dx < Module; dx++)
                                pixels[(Border + y * Module + dy) * width + Border + x * Module + dx] = 0;
            return new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
        }

        /// <summary>Reads a binary (P5) or text (P2) grey map.</summary>
        static LuminanceSource ReadPgm(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int position = 0;
            string Token()
            {
                while (position < data.Length)
                {
                    if (data[position] == '#')
                        while (position < data.Length && data[position] != '\n')
                            position++;
                    else if (char.IsWhiteSpace((char)data[position]))
                        position++;
                    else
                        break;
                }
                var token = new StringBuilder();
                while (position < data.Length && !char.IsWhiteSpace((char)data[position]))
                    token.Append((char)data[position++]);
                return token.ToString();
            }
            string magic = Token();
            int width = int.Parse(Token());
            int height = int.Parse(Token());
            int max = int.Parse(Token());
            var pixels = new byte[width * height];
            if (magic == "P5")
            {
                // Skips the single whitespace byte that follows the maximum value in a binary PGM
                // header.
                position++;
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = (byte)(data[position + i] * 255 / max);
            }
            else if (magic == "P2")
            {
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = (byte)(int.Parse(Token()) * 255 / max);
            }
            else
                throw new InvalidDataException(path + " is no PGM picture");
            return new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
        }
    }
}
