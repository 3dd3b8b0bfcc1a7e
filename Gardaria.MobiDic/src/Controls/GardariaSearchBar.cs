/*
 * RequestFocus only raises FocusRequested, so whichever handler subscribes does the actual
 * focusing; on Android the constructor also requests a height of 44.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public class GardariaSearchBar : SearchBar
    {
        public EventHandler FocusRequested; 

        public GardariaSearchBar()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                HeightRequest = 44;
            }
        }

        public void RequestFocus()
        {
            if (FocusRequested != null)
                FocusRequested(this, EventArgs.Empty);
        }
    }
}
