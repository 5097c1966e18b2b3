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

        static void Main()

        {               

            Form1 form = new Form1();

            if (!form.IsDisposed)

                Application.Run(form);

        }

    }

}
