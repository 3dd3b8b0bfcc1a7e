/*
 * Empty SwitchCell subclass that adds no members or behavior.
 */
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public class GardariaSwitchCell : SwitchCell
    {

    }
}
