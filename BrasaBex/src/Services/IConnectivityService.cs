/*
 * Contract giving the current connection state, a stream of bool states and an offline alert.
 */
using System;

namespace BrasaBex.Services
{
    public interface IConnectivityService
    {
        bool HasConnection();
        IObservable<bool> ConnectivityState();
        void DisplayConnectivityAlert();
    }
}
