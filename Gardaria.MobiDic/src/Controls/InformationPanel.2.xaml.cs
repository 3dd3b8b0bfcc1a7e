using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardaria.MobiDic.Controls
{
    /// <summary>
    /// Defines notification panel style
    /// </summary>
    public enum InformationPanelStyle { General, Important }

}
