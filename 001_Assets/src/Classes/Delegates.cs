/// <summary>
/// Delegate shapes for converting a T to and from strings.
/// </summary>
public delegate bool TryParse<T>(string s, out T value);

public delegate T Parse<T>(string s);

public delegate string Stringify<T>(T value);
