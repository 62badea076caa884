/// <summary>
/// Selects which of four device sensors SetSensorState acts on.
/// </summary>
public enum GlobalSensorType
{
    Light,
    Accelerometer,
    Orientation,
    Magnetometer
}
