/*
 * Builds the 256 by 256 Windows Shell thumbnail for a DXF drawing. The Shell first passes the
 * file's stream to Initialize, which stores it, and only then calls GetThumbnail. GetThumbnail
 * copies the stream into a temporary .dxf file and renders it through a native drawing function.
 * It composites that drawing between a background and a foreground image from resources, returns a
 * GDI bitmap handle and deletes the temporary file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;

namespace NorraTro
{
    [ProgId("NorraTro.NorraTro")]
    [ComVisible(true)]
    [Guid("116ABDE3-BD1F-4f31-8AC4-8709C877DFC9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NorraTro : IThumbnailProvider, IInitializeWithStream
    {

        /// <summary>
        /// Set by Initialize and read by GetTheDxfFile, so GetThumbnail needs Initialize to have
        /// run first.
        /// </summary>
        private IStream _stream;
        private bool _busy;

        protected IStream Stream
        {
            get { return _stream; }
            set { _stream = value; }
        }
        protected bool busy
        {
            get { return _busy; }
            set { _busy = value; }
        }

        /// <summary>
        /// Native renderer that draws the named DXF file into the device context's rectangle; the
        /// flag arguments are passed as 0 or 1.
        /// </summary>
        [DllImport("MDxf3LibW.dll")]
        private static extern int DrawDXF(IntPtr hdc, int x, int y, int width, int height, string dxfFile, int orientation, int leftRight, int upDown, double rotate);


        public void GetThumbnail(uint squareLength, out IntPtr hBitmap, out uint bitmapType)
        {
            // Both outputs start at zero, so if rendering throws inside the try, the caller gets a
            // null handle.
            hBitmap = IntPtr.Zero;
            bitmapType = 0;

            string onlyname = "";
            string dxfFile = GetTheDxfFile(out onlyname);

            try
            {
                int width = 256;
                int height = 256;

                Image img = CreateImageFromFile(dxfFile, width, height, false, false, false, 0);

                Bitmap _img = new Bitmap(width, height);

                using (Graphics _g = Graphics.FromImage(_img))
                {
                    _g.DrawImage(img, new Rectangle(0, 0, width, height));
                }

                // The GDI bitmap handle is created last and handed to the caller through the out
                // parameter.
                hBitmap = _img.GetHbitmap(Color.Transparent);
            }
            catch (Exception e)
            {
            }
            // Runs after the try, so the temporary copy is removed whether or not rendering
            // succeeded.
            File.Delete(dxfFile);
        }


        public void Initialize(IStream stream, uint grfMode)
        {
            this._stream = stream;
        }
        /// <summary>
        /// Stat supplies the stream's name and size in bytes. The whole stream is read into one
        /// array of that size, and the bytes are written to a temporary file the native renderer
        /// can open by path.
        /// </summary>
        private string GetTheDxfFile(out string onlyname)
        {
            System.Runtime.InteropServices.ComTypes.STATSTG temp;
            this._stream.Stat(out temp, 0);
            onlyname = temp.pwcsName;

            byte[] array = new byte[temp.cbSize];

            IntPtr pointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt64)));
            this._stream.Read(array, array.Length, pointer);

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pointer);

            // GetTempFileName creates an empty placeholder such as tmp1A2B.tmp. The data goes to
            // tmp1A2B.dxf, and the placeholder is then deleted.
            string _tempFile = System.IO.Path.GetTempFileName();
            string dxfTempFile = System.IO.Path.ChangeExtension(_tempFile, "dxf");
            System.IO.File.WriteAllBytes(dxfTempFile, array);
            System.IO.File.Delete(_tempFile);

            return dxfTempFile;

        }
        protected static System.Drawing.Image CreateImageFromFile(string dxfFile, int width, int height, bool orientation, bool leftRight, bool upDown, double rotate)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                // ReleaseHdc sits in finally so the Graphics is released before disposal even if
                // the native call throws.
                IntPtr hdc = graphic.GetHdc();
                try
                {
                    DrawDXF(hdc, 0, 0, width, height, dxfFile, orientation ? 1 : 0, leftRight ? 1 : 0, upDown ? 1 : 0, rotate);
                }
                finally
                {
                    graphic.ReleaseHdc(hdc);
                }
            }
            // The colour at pixel (1,1) is taken as the drawing's blank area and made transparent,
            // so only the drawn lines cover the background.
            Color color = bitmap.GetPixel(1, 1);
            bitmap.MakeTransparent(color);


            Image background = (Image)Resource1.ResourceManager.GetObject("BACKGROUND_GRIGIO_256");
            new Bitmap(background, 256, 256);

            // The drawing is painted directly onto the background image loaded from resources, at
            // the origin.
            Graphics g = Graphics.FromImage(background);

            g.DrawImage(bitmap, 0, 0);


            bool cmFPPRO = ComeFromFPPRO(dxfFile);

            // A file containing the marker text gets the FPPRO overlay; any other file gets the
            // plain one.
            string foreGround = cmFPPRO ? "FOREGROUND_FPPRO_256" : "FOREGROUND_256";
            Image foregroundImage = (Image)Resource1.ResourceManager.GetObject(foreGround);

            // The overlay is scaled to 256 by 256 and its corner colour keyed out before it is
            // drawn on top.
            Bitmap foregroundBitmap = new Bitmap(foregroundImage, 256, 256);
            Color _c = foregroundBitmap.GetPixel(1, 1);
            foregroundBitmap.MakeTransparent(_c);

            g.DrawImage(foregroundBitmap, 0, 0);

            return background;
        }
        /// <summary>
        /// Reads the file line by line and stops at the first line containing the marker. If the
        /// file cannot be read, the result stays false.
        /// </summary>
        protected static bool ComeFromFPPRO(string dxfFile)
        {

            bool answer = false;

            try
            {
                using (StreamReader sr = new StreamReader(dxfFile))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Contains("FP_LCS_ORIG"))
                        {
                            answer = true;
                            break;
                        }
                    }

                    sr.Close();
                }
            }
            catch (Exception e)
            {
            }
            return answer;
        }
    }

    [ComVisible(true)]
    [Guid("e357fccd-a995-4576-b01f-234630154e96")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IThumbnailProvider
    {

        void GetThumbnail(uint squareLength, out IntPtr hBitmap, out uint bitmapType);
    }

    [ComVisible(true)]
    [Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithStream
    {
        void Initialize(IStream stream, uint grfMode);
    }


    public enum WTS_ALPHATYPE
    {
        WTSAT_UNKNOWN,
        WTSAT_RGB,
        WTSAT_ARGB
    }
}
