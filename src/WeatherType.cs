/// <summary>
/// The three weather states, with Clear first as value 0.
/// </summary>
public enum WeatherType { Clear, Rain, Night }
