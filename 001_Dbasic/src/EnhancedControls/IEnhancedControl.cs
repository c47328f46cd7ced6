using System;
using System.Drawing;

namespace Dbasic.EnhancedControls
{
    public interface IEnhancedControl
    {
        string propName { get; }
    }
}

namespace Dbasic
{
    public interface IImage
    {
        Bitmap ReturnImage { get; }
    }
}
