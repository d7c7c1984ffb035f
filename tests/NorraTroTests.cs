/*
 * xUnit tests that write DXF text to temporary files and feed them to NorraTro. One test checks
 * the thumbnail bitmap's size, and the other checks ComeFromFPPRO's answer for three inputs.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace NorraTro
{
    // Derives from NorraTro to reach its protected FPPRO rule.
    public class NorraTroTests : NorraTro
    {
        private static string WriteDxf(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GetThumbnailGivesA256SquareBitmap()
        {
            NorraTro handler = new NorraTro();
            // The input has an empty ENTITIES section, so the size is checked with nothing to
            // draw.
            handler.Initialize(new FileComStream(WriteDxf("0\nSECTION\n2\nENTITIES\n0\nENDSEC\n0\nEOF\n")), 0);

            IntPtr hBitmap;
            uint bitmapType;
            handler.GetThumbnail(256, out hBitmap, out bitmapType);

            Assert.NotEqual(IntPtr.Zero, hBitmap);
            Image image = Image.FromHbitmap(hBitmap);
            Assert.Equal(new Size(256, 256), image.Size);
        }

        [Fact]
        public void ComeFromFPPROOnlyForAFileHoldingFpLcsOrig()
        {
            Assert.True(ComeFromFPPRO(WriteDxf("999\nFP_LCS_ORIG\n0\nEOF\n")));
            Assert.False(ComeFromFPPRO(WriteDxf("0\nEOF\n")));
            // A path that does not exist must give false rather than an exception.
            Assert.False(ComeFromFPPRO(Path.Combine(Path.GetTempPath(), "missing-norratro.dxf")));
        }
    }
}
