/*
 * A screen that empties its Args on initialization and does nothing else.
 */
using UnityEngine;

namespace Bravavia
{
    public class ViewServerLocationMap : Screen
    {
      
        protected override void CustomInitialize()
        {
            Args.Clear();
        }
    }
}
