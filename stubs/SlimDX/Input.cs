// Stand-in for SlimDX's DirectInput and SlimDX.Windows, with only the members LittleBigTable calls.
// Keyboard and Mouse report the keys and buttons held in the window given to SetCooperativeLevel,
// read from that window's KeyDown, KeyUp, MouseDown and MouseUp events. MessagePump.Run calls the
// loop again and again while the form is open.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SlimDX.DirectInput
{
    public enum Key { A, D, E, Q, S, W }
    [Flags] public enum CooperativeLevel { Nonexclusive = 2, Background = 8 }

    public class DirectInput { }

    public class Keyboard
    {
        private readonly HashSet<Key> held = new HashSet<Key>();

        public Keyboard(DirectInput directInput) { }

        public void SetCooperativeLevel(IntPtr handle, CooperativeLevel flags)
        {
            Control window = Control.FromHandle(handle);
            Key key;
            window.KeyDown += (s, e) => { if (Enum.TryParse(e.KeyCode.ToString(), out key)) held.Add(key); };
            window.KeyUp += (s, e) => { if (Enum.TryParse(e.KeyCode.ToString(), out key)) held.Remove(key); };
        }

        public void Acquire() { }

        public KeyboardState GetCurrentState() { return new KeyboardState(new HashSet<Key>(held)); }
    }

    public class KeyboardState
    {
        private readonly HashSet<Key> pressed;

        internal KeyboardState(HashSet<Key> keys) { pressed = keys; }

        public bool IsPressed(Key key) { return pressed.Contains(key); }
    }

    public class Mouse
    {
        private static readonly MouseButtons[] Buttons = { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle };
        private MouseButtons held;

        public Mouse(DirectInput directInput) { }

        public void SetCooperativeLevel(IntPtr handle, CooperativeLevel flags)
        {
            Control window = Control.FromHandle(handle);
            window.MouseDown += (s, e) => held |= e.Button;
            window.MouseUp += (s, e) => held &= ~e.Button;
        }

        public void Acquire() { }

        public MouseState GetCurrentState() { return new MouseState(Array.ConvertAll(Buttons, b => (held & b) != 0)); }
    }

    public class MouseState
    {
        private readonly bool[] buttons;

        internal MouseState(bool[] pressed) { buttons = pressed; }

        /// <summary>Button 0 is the left one, 1 the right, 2 the middle.</summary>
        public bool IsPressed(int button) { return buttons[button]; }
    }
}

namespace SlimDX.Windows
{
    public delegate void MainLoop();

    public class RenderForm : Form
    {
        public RenderForm(string text)
        {
            Text = text;
            ClientSize = new System.Drawing.Size(800, 600);
        }
    }

    public static class MessagePump
    {
        public static void Run(Form form, MainLoop mainLoop)
        {
            form.Show();
            while (form.Created)
            {
                Application.DoEvents();
                if (form.Created)
                    mainLoop();
            }
        }
    }
}
