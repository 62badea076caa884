/*
 * Platform contract for setting and reading the current flashlight mode.
 */
namespace TeltaNex.Interfaces
{
    public interface IFlashlightManager
    {
        void SetFlashlightState(FlashlightState flashlightState);

        FlashlightState GetFlashlightState();
    }
}
