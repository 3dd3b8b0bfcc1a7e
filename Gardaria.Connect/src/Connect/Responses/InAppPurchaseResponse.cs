/*
 * Purchase reply with no fields of its own; only the inherited error code and message are read.
 */
namespace Gardaria.Connect.Responses
{
    public class InAppPurchaseResponse : Response
    {
    }
}
