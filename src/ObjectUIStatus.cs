/*
 * Lists four UI states for an object: pressed, released, touched, moved.
 */
namespace LittleBigTable
{
    public enum ObjectUIStatus
    {
        Pressed, Released, Touched, Moved,
    }
}
