namespace LittleBigTable
{
    /// <summary>
    /// Models that SceneManager constructs and reads nothing from.
    /// </summary>
    public class Bunny
    {
    }

    public class Model1
    {
    }

    public class Model2
    {
    }

    public class Cubic
    {
    }
}
