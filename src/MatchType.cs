/// <summary>
/// Whether a target comes from exact values or from a named GameObject.
/// </summary>
public enum MatchType { CompareToGameObject, Exact }
