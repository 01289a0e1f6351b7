using System;
using System.Windows.Forms;
using SlimDX.Windows;

namespace LittleBigTable
{
    static class Program
    {
        /// <summary>
        /// Opens the window and renders the scene each frame. R restarts the scene, Space pushes the
        /// soft sphere.
        /// </summary>
        [STAThread]
        static void Main()
        {
            RenderForm form = new RenderForm("LittleBigTable");
            SceneManager scene = new SceneManager(form.Handle, form.ClientSize.Width, form.ClientSize.Height);
            form.MouseMove += (sender, e) => scene.SetMousePosition(e.X, e.Y);
            form.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.R)
                    scene.Restart();
                if (e.KeyCode == Keys.Space)
                    scene.ApplyImpulse();
            };
            MessagePump.Run(form, () => scene.Render(0.1f));
        }
    }
}
