/*
 * Builds up a dialed string: the Name of each clicked keypad button picks one character, which
 * keypadClick appends to the end of Dialerpanel's text.
 */
using WelvoRix.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Code behind for the  InCallKeypad.xaml
    /// </summary>
    public partial class InCallKeypad : ResourceDictionary
    {
        public void keypadClick(Object sender, EventArgs e)
        {
            // The cast needs the sender to be a Button; any other sender throws
            // InvalidCastException.
            string test = ((Button)sender).Name;
            // Names match exactly and case-sensitively as they stand: "One" is capitalised, the
            // rest are lower case. A name with no matching case leaves the text unchanged.
            // Clicking "five" and then "hash" turns "12" into "125#".
            switch (test)
            {
                case "One":
                    Dialerpanel.Text += "1";
                    break;
                case "two":
                    Dialerpanel.Text += "2";
                    break;
                case "three":
                    Dialerpanel.Text += "3";
                    break;
                case "four":
                    Dialerpanel.Text += "4";
                    break;
                case "five":
                    Dialerpanel.Text += "5";
                    break;
                case "six":
                    Dialerpanel.Text += "6";
                    break;
                case "seven":
                    Dialerpanel.Text += "7";
                    break;
                case "eight":
                    Dialerpanel.Text += "8";
                    break;
                case "nine":
                    Dialerpanel.Text += "9";
                    break;
                case "zero":
                    Dialerpanel.Text += "0";
                    break;
                case "star":
                    Dialerpanel.Text += "*";
                    break;
                case "hash":
                    Dialerpanel.Text += "#";
                    break;
            }
            
        }

        public void HideInCallKeypad(Object sender, EventArgs e)
        {
        }
    }
}
