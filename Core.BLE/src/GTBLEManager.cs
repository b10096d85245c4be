/*
 * Keeps a list of discovered BLE devices, shared through Instance() and keyed by upper-cased MAC
 * address, and decides which new discoveries join it. One of the three Set methods chooses the
 * scope and its input (app devices, pre-seeded section devices, or a MAC exclusion set) and
 * empties earlier results. UpdateBLEDeviceHashMap then merges each discovery report into
 * DevicesResult under the rules of the latest scope. The Set methods, ClearList and
 * UpdateBLEDeviceHashMap all take _resultsLocker before touching the scope, the lookup tables or
 * DevicesResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.BLE.EventArgs;
using Core.BLE.Models;
using Core.Utility;

namespace Core.BLE
{
    public class GTBLEManager : BLEManager
    {
        /// <summary>
        /// Guards only the first creation of the shared instance in Instance().
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Selects the branch in UpdateBLEDeviceHashMap; it starts as None, which falls into the
        /// default branch and admits every discovered device.
        /// </summary>
        private Models.GTBLESensor.ScopeTypes _scope;
        /// <summary>
        /// Read only in the IncludedByApp branch: when true, discoveries whose MAC is not in
        /// _includedByAppDevices are dropped.
        /// </summary>
        private bool _onlyTagged { get; set; }
        /// <summary>
        /// Volatile, so a thread that passes the unlocked null check in Instance() sees the
        /// instance fully constructed.
        /// </summary>
        private static volatile GTBLEManager _instance;
        private static readonly object _resultsLocker = new object();
        /// <summary>
        /// When one of these devices is discovered, this same object is refreshed and stored in
        /// DevicesResult, so the caller's instance and the result entry are one object.
        /// </summary>
        private readonly Dictionary<string, LannelorDevice> _includedByAppDevices = new Dictionary<string, LannelorDevice>();
        /// <summary>
        /// Upper-cased MACs that the ExcludedByProject scope never adds.
        /// </summary>
        private HashSet<string> _excludedByProjectMac;

        public GTBLEManager()
        {
            _scope = GTBLESensor.ScopeTypes.None;
            _excludedByProjectMac = new HashSet<string>();
        }



        /// <summary>
        /// The second null check inside the lock stops two threads that both saw null from each
        /// creating an instance.
        /// </summary>
        public static GTBLEManager Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                        _instance = new GTBLEManager();
                }
            }

            return _instance;
        }


        /// <param name="devicesInApp"></param>
        /// <param name="onlyTag"></param>
        public void SetDevicesIncludedByApp(IList<LannelorDevice> devicesInApp, bool onlyTag = false)
        {
            // True limits the IncludedByApp scope to the supplied devices; false also admits
            // unknown ones as fresh LannelorDevice objects.
            _onlyTagged = onlyTag;
            lock (_resultsLocker)
            {

                // Switching scope empties DevicesResult, so devices admitted under the previous
                // rules don't carry over.
                _scope = GTBLESensor.ScopeTypes.IncludedByApp;
                _includedByAppDevices.Clear();
                DevicesResult.Clear();

                if (devicesInApp != null && devicesInApp.Any())
                {
                    foreach (var device in devicesInApp)
                    {
                        var macAddress = device?.MacAddress?.ToUpper();
                        // Null devices, null or empty MACs and repeats are skipped; for example
                        // "aa:01" and "AA:01" both become key "AA:01" and only the first is kept.
                        if (!string.IsNullOrEmpty(macAddress) && !_includedByAppDevices.ContainsKey(macAddress))
                            _includedByAppDevices.Add(macAddress, device);
                    }
                }
            }
        }


        /// <summary>
        /// Section devices go straight into DevicesResult, so they appear before any scan; the list
        /// and its entries must be non-null, since neither is checked before use.
        /// </summary>
        public void SetDevicesIncludedBySection(IList<LannelorDevice> devicesInSection)
        {
            lock (_resultsLocker)
            {
                _scope = GTBLESensor.ScopeTypes.IncludedBySection;
                DevicesResult.Clear();
                foreach (var newDevice in devicesInSection)
                {
                    var macAddress = newDevice.MacAddress?.ToUpper();
                    if (macAddress != null && !macAddress.Equals(string.Empty) && !DevicesResult.ContainsKey(macAddress))
                        DevicesResult.Add(macAddress, newDevice);
                }
            }
        }

        /// <summary>
        /// Entries must be non-null strings; upper-casing them lets discovered MACs match
        /// regardless of case.
        /// </summary>
        public void SetDevicesExcludedByProject(IList<string> sensorMacExcludedByProject)
        {
            lock (_resultsLocker)
            {
                _scope = GTBLESensor.ScopeTypes.ExcludedByProject;
                _excludedByProjectMac.Clear();
                DevicesResult.Clear();

                if (sensorMacExcludedByProject != null && sensorMacExcludedByProject.Count() > 0)
                {
                    foreach (var item in sensorMacExcludedByProject)
                    {
                        if (!_excludedByProjectMac.Contains(item.ToUpper()))
                            _excludedByProjectMac.Add(item.ToUpper());
                    }
                }
            }
        }

        /// <summary>
        /// Clears DevicesResult under _resultsLocker.
        /// </summary>
        public void ClearList()
        {
            // The scope and its inputs stay unchanged, so in IncludedBySection scope the cleared
            // section devices return only if their names pass the booster filter.
            lock (_resultsLocker)
            {
                DevicesResult.Clear();
            }
        }



        /// <summary>
        /// A known MAC is refreshed in place; an unknown one is added only if the current scope's
        /// rule allows it.
        /// </summary>
        public override void UpdateBLEDeviceHashMap(DeviceDiscoveryInformation deviceDiscoveryInformation)
        {
            lock (_resultsLocker)
            {
                //dodajemy jezeli jeszcze go nie ma na liście

                var macAddress = deviceDiscoveryInformation.MacAddress?.ToUpper();

                // Reports without a MAC are ignored.
                if (string.IsNullOrEmpty(macAddress))
                    return;

                // NewDevice is not touched here, so it always refers to the device most recently
                // added, not the one most recently seen.
                if (DevicesResult.TryGetValue(macAddress, out LannelorDevice currentLannelorDevice))
                {
                    currentLannelorDevice.RSSI = deviceDiscoveryInformation.RSSI;
                    currentLannelorDevice.UUID = deviceDiscoveryInformation.UUID;
                    currentLannelorDevice.DeviceName = deviceDiscoveryInformation.DeviceName;
                    return;
                }


                switch (_scope)
                {
                    case GTBLESensor.ScopeTypes.ExcludedByProject:
                        // Example: with "AA:BB" excluded, a report for "aa:bb" becomes "AA:BB",
                        // matches and is dropped.
                        if (!_excludedByProjectMac.Contains(macAddress))
                        {
                            NewDevice = LannelorDevice.From(deviceDiscoveryInformation);
                            DevicesResult.Add(macAddress, NewDevice);
                        }
                        break;
                    case GTBLESensor.ScopeTypes.IncludedBySection:
                        // The name is lower-cased before matching, so an upper-case entry in
                        // BoosterDeviceFilters could never match.
                        if (!string.IsNullOrEmpty(deviceDiscoveryInformation.DeviceName) && GTConstant.BoosterDeviceFilters.Any(str => deviceDiscoveryInformation.DeviceName.ToLower().Contains(str)))
                        {
                            NewDevice = LannelorDevice.From(deviceDiscoveryInformation);
                            DevicesResult.Add(macAddress, NewDevice);
                        }
                        break;

                    case GTBLESensor.ScopeTypes.IncludedByApp:
                        if (_includedByAppDevices.TryGetValue(macAddress, out LannelorDevice tagfFromApp))
                        {
                            NewDevice = tagfFromApp;
                            tagfFromApp.RSSI = deviceDiscoveryInformation.RSSI;
                            tagfFromApp.UUID = deviceDiscoveryInformation.UUID;
                            tagfFromApp.DeviceName = deviceDiscoveryInformation.DeviceName;
                            DevicesResult.Add(macAddress, tagfFromApp);
                        }
                        else
                        {
                            if (!_onlyTagged)
                            {
                                NewDevice = LannelorDevice.From(deviceDiscoveryInformation);
                                DevicesResult.Add(macAddress, NewDevice);
                            }
                        }
                        break;

                    // Reached for None and any other scope: every report with a MAC is added.
                    default:
                        {
                            NewDevice = LannelorDevice.From(deviceDiscoveryInformation);
                            DevicesResult.Add(macAddress, NewDevice);
                        }
                        break;
                }
            }
        }

    }

}
