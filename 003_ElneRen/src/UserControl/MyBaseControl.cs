/*
 * Interface exposing a single settable object Tag on the controls that implement it.
 */
namespace ElneRen.UserControl
{
    public interface MyBaseControl
    {
        object Tag { get; set; }
    }
}
