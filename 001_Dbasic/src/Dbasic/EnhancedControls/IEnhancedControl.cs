/*
 * Gives every enhanced control its script name through propName.
 */
namespace Dbasic.EnhancedControls
{
    public interface IEnhancedControl
    {
        string propName { get; }
    }
}
