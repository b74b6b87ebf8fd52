/*
 * Lists four theme choices, numbered 0 to 3 in declaration order.
 */
namespace ElneRen.Common.Enumerator
{
    public enum TemiEnum { temachiaro, temascuro, temadefault, temacustom }
}
