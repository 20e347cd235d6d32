/*
 * Copies a GDI+ Bitmap onto a Graphics target at its native pixel size through raw GDI calls, so
 * GDI+ applies no scaling. Each overload borrows the destination's device context and creates a
 * compatible memory context. It selects an HBITMAP made from the image into that context,
 * BitBlt-copies it to the destination's top-left corner and restores the old bitmap. It then
 * deletes the temporary HBITMAP and memory context and releases the device context. The second
 * overload first selects a clip region into the destination, so only pixels inside it change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WD_SmartWare_Upgrader
{
    public class GDI32Utilities
    {
        /// <summary>
        /// Raster operation codes passed as BitBlt's last argument; the comments under each say how
        /// source, destination and pattern combine.
        /// </summary>
        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020,
            /* dest = source*/
            SRCPAINT = 0x00EE0086,
            /* dest = source OR dest*/
            SRCAND = 0x008800C6,
            /* dest = source AND dest*/
            SRCINVERT = 0x00660046,
            /* dest = source XOR dest*/
            SRCERASE = 0x00440328,
            /* dest = source AND (NOT dest )*/
            NOTSRCCOPY = 0x00330008,
            /* dest = (NOT source)*/
            NOTSRCERASE = 0x001100A6,
            /* dest = (NOT src) AND (NOT dest) */
            MERGECOPY = 0x00C000CA,
            /* dest = (source AND pattern)*/
            MERGEPAINT = 0x00BB0226,
            /* dest = (NOT source) OR dest*/
            PATCOPY = 0x00F00021,
            /* dest = pattern*/
            PATPAINT = 0x00FB0A09,
            /* dest = DPSnoo*/
            PATINVERT = 0x005A0049,
            /* dest = pattern XOR dest*/
            DSTINVERT = 0x00550009,
            /* dest = (NOT dest)*/
            BLACKNESS = 0x00000042,
            /* dest = BLACK*/
            WHITENESS = 0x00FF0062,
            /* dest = WHITE*/
        };

        /// <summary>
        /// The only import exposed publicly; the others are helpers for the two drawing methods.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjSource, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError=true)]
        static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", SetLastError=true)]
        static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);

        /// <param name="image">image to be drawn</param>
        public static void DrawImageUnscalled(Graphics destination, Bitmap image)
        {
            // While the HDC is held, the Graphics object cannot be used for GDI+ drawing until
            // ReleaseHdc is called.
            IntPtr destinationHandle = destination.GetHdc();
            IntPtr imageHandle = CreateCompatibleDC(destinationHandle);

            // GetHbitmap creates a new GDI bitmap on every call; selecting it returns the
            // context's previous bitmap, which must be put back later.
            IntPtr oldHImageBitmap = SelectObject(imageHandle, image.GetHbitmap());
            // Copies the whole image, Width by Height pixels, to the destination's origin as a
            // plain source copy.
            BitBlt(destinationHandle, 0, 0, image.Width, image.Height, imageHandle, 0, 0, GDI32Utilities.TernaryRasterOperations.SRCCOPY);

            // Selecting the old bitmap back returns the temporary HBITMAP and frees it from the
            // context, so DeleteObject can then release it.
            IntPtr imageBitmap = SelectObject(imageHandle, oldHImageBitmap);
            DeleteObject(imageBitmap);
            DeleteDC(imageHandle);

            destination.ReleaseHdc(destinationHandle);
        }

        public static void DrawImageUnscalled(Graphics destination, Bitmap image, Region clipRegion)
        {
            IntPtr destinationHandle = destination.GetHdc();
            IntPtr regionHandle;
            // A temporary Graphics over the same DC converts the region to an HRGN in that
            // device's coordinates.
            using (Graphics destinationGraphics = Graphics.FromHdc(destinationHandle))
                regionHandle = clipRegion.GetHrgn(destinationGraphics);

            

            // GDI keeps its own copy of the selected region, so the HRGN can still be released
            // after drawing.
            SelectClipRgn(destinationHandle, regionHandle);
            
            IntPtr imageHandle = CreateCompatibleDC(destinationHandle);

            IntPtr oldHImageBitmap = SelectObject(imageHandle, image.GetHbitmap());
            BitBlt(destinationHandle, 0, 0, image.Width, image.Height, imageHandle, 0, 0, GDI32Utilities.TernaryRasterOperations.SRCCOPY);

            IntPtr imageBitmap = SelectObject(imageHandle, oldHImageBitmap);
            DeleteObject(imageBitmap);
            DeleteDC(imageHandle);

            destination.ReleaseHdc(destinationHandle);
            // Frees the HRGN obtained from GetHrgn once the DC is no longer in use.
            clipRegion.ReleaseHrgn(regionHandle);
        }
    }
}
