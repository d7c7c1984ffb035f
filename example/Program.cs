/*
 * Runs the handler from the command line: it opens args[0] as a stream, asks for a 256-pixel
 * thumbnail and saves the returned bitmap handle as a PNG to args[1].
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace NorraTro
{
    // Does the shell's part: Example.exe drawing.dxf thumbnail.png
    public static class Program
    {
        public static void Main(string[] args)
        {
            NorraTro handler = new NorraTro();
            handler.Initialize(new FileComStream(args[0]), 0);

            IntPtr hBitmap;
            uint bitmapType;
            handler.GetThumbnail(256, out hBitmap, out bitmapType);

            Image.FromHbitmap(hBitmap).Save(args[1], ImageFormat.Png);
        }
    }
}
