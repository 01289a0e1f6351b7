using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SlimDX;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LittleBigTable.Tests
{
    /// <summary>
    /// A real window with the scene that the start makes on it; a test raises its key and mouse events.
    /// </summary>
    public class Window : Form
    {
        public readonly SceneManager Scene;

        public Window()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            ClientSize = new Size(640, 480);
            Scene = new SceneManager(Handle, 640, 480);
        }

        public ZD3DObject Ball(int i)
        {
            return Scene.CollisionObj[i];
        }

        /// <summary>
        /// Puts the eight balls at rest and unrotated in a row, apart from each other and from the soft sphere.
        /// </summary>
        public void ParkBalls()
        {
            for (int i = 1; i < 9; i++)
            {
                Place(i, new Vector3(-45 + 12 * (i - 1), 40, 30));
            }
        }

        public void Place(int i, Vector3 position)
        {
            Ball(i).Position = position;
            Ball(i).Velocity = new Vector3();
            Ball(i).AngularVelocity = new Vector3();
            Ball(i).AngleAxis = new Vector3();
        }

        public void Key(Keys key, bool down)
        {
            if (down) OnKeyDown(new KeyEventArgs(key)); else OnKeyUp(new KeyEventArgs(key));
        }

        public void LeftButton(bool down)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            if (down) OnMouseDown(e); else OnMouseUp(e);
        }

        public T Field<T>(string name)
        {
            return (T)typeof(SceneManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene);
        }
    }
}
