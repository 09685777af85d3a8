/*
 * Event data that pairs the screen that just became current with the one it replaced; both
 * properties remain settable afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class CurrentScreenChangedArgs : EventArgs
    {
        public CurrentScreenChangedArgs(Screen @new, Screen old)
        {
            this.CurrentScreen = @new;
            this.PreviousScreen = old;
        }

        public Screen CurrentScreen { get; set; }
        public Screen PreviousScreen { get; set; }
    }
}
