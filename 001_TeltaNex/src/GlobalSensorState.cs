/// <summary>
/// On/off state passed with a sensor type to SetSensorState.
/// </summary>
public enum GlobalSensorState
{
    Off,
    On
}
