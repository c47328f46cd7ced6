/*
 * Lets a control or form hand over its current bitmap.
 */
using System.Drawing;

namespace Dbasic
{
    public interface IImage
    {
        Bitmap ReturnImage { get; }
    }
}
