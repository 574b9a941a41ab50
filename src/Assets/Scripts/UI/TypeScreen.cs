/// <summary>
/// Kinds of screen a script can be told it sits on.
/// </summary>
public enum TypeScreen
{
    Menu,
    Farm,
    Briefing
}
