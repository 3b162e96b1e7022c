/*
 * Screen entry with a number, a name and an input type; its text form is used for display.
 */
using System;

namespace Wpf_VideoWall.Model
{
    public class VideoScreen
    {
        private string name;
        public int Number { get; set; }
        public String Name { get => name; set => name = value; }
        private string intputType;
        public string IntputType { get => intputType; set => intputType = value; }
        /// <summary>
        /// Joins the two with a space: Name "A" and IntputType "HDMI" give "A HDMI".
        /// </summary>
        public override string ToString()
        {
            return Name + " " + IntputType;
        }
    }
}
