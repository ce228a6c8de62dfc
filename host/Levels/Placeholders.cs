// Placeholders until each level's builder is written.
public static partial class Levels
{
}
