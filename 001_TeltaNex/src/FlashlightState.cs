/// <summary>
/// Three flashlight modes: off, steady torch, or blinking.
/// </summary>
public enum FlashlightState
{
    Off,
    Torch,
    Blink
}
