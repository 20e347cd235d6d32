/*
 * Receives devices reported by the COM UPnP device finder and adds those whose Type is in
 * UPnP.DiscoverDeviceTypes to UPnP.Available, through disp when it is set; removal and
 * search-complete notices are ignored.
 */
using System;
using System.Linq;
using UPNPLib;
using System.Windows.Threading;

namespace TalbeDex
{
    public class UPnPDeviceFinderCallback : IUPnPDeviceFinderCallback
    {
        public Dispatcher disp;
        public void DeviceAdded(int lFindData, UPNPLib.UPnPDevice pDevice)
        {
            if (UPnP.DiscoverDeviceTypes.Contains(pDevice.Type))
            {
                // Without a dispatcher, OnCombine runs on the caller's thread and relies on its
                // lock.
                if (disp != null)
                {
                    disp.BeginInvoke(new UPnP.CombineDelegate(UPnP.OnCombine), DispatcherPriority.Background, new Device(pDevice));
                    return;
                }
                
                UPnP.OnCombine(new Device(pDevice));
            }
        }

        public void DeviceRemoved(int lFindData, string bstrUDN)
        {
        }

        public void SearchComplete(int lFindData) {}
    }
}
