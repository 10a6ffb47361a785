/// <summary>
/// The axis about which something turns; the weather's sky uses X.
/// </summary>
public enum RotationAxis { X, Y, Z }
