/*
 * Starts the example: visual styles on, then ExampleForm runs on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace lanviTor.Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
