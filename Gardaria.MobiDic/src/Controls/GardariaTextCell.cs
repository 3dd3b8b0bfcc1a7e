/*
 * Empty TextCell subclass with no members or behavior of its own.
 */
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public class GardariaTextCell : TextCell
    {   

    }
}
