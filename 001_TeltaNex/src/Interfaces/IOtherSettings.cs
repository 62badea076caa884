/*
 * Platform hook to switch the screen between original and dimmed states.
 */
namespace TeltaNex.Interfaces
{
    public interface IOtherSettings
    {
        void SetScreenDim(ScreenDim screenDimVal);
    }
    public enum ScreenDim
    {
        Original,
        Dimmed
    }
}
