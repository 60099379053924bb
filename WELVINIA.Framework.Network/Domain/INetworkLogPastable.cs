/*
 * Declares one method that turns a binary log buffer into log text.
 */
using WELVINIA.Framework.Domain;

namespace WELVINIA.Framework.Network.Domain
{
    interface INetworkLogPastable
    {
        string GetLogStringFromBinraryData(byte[] binaryLogData);
    }
}
