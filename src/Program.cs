using System;



using System.Windows.Forms;



namespace dxtest

{
    static class Program

    {

        /// <summary>

        /// The main entry point for the application.

        /// </summary>

        [MTAThread]

        static void Main(string[] args)

        {               

            // The argument "fonts" selects the lit text demo; anything else runs the triangle
            // demo.
            Form form = args.Length > 0 && args[0] == "fonts" ? (Form)new form2() : new Form1();

            // Form1 runs its own loop and closes itself in its constructor, so it arrives here
            // already disposed.
            if (!form.IsDisposed)

                Application.Run(form);

        }

    }

}
