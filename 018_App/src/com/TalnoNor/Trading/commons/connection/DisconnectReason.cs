/*
 * Why a connection ended: ByConnected is 0 and the default, and the other reasons count 1 to 8 in
 * declaration order.
 */
namespace com.TalnoNor.Trading.commons.connection
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DisconnectReason
    {
        ByConnected = 0,
        ByUser,
        ByNodeDisconnected,
        ByHaveTheSameRouteOnDifferentNodes,
        ByConnectionHaveNoRoutes,
        ByPing,
        ByException,
        ByRefreshTokenMesage,
        ByReconnect
    }
}
