namespace LittleBigTable
{
    /// <summary>
    /// Types that fields and ZD3DObject.AddConstraint name; nothing reads a member of them yet.
    /// </summary>
    public class Constraint
    {
    }

    public class Spring
    {
    }

    public class TextSets
    {
    }
}
