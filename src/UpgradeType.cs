// The cave's animals; None is 0, so a roll of Random.Range(1, 4) gives one of the three.
public enum UpgradeType { None, Hound, Lizard, Boar }
