/*
 * Caches objects process-wide in one dictionary keyed by string, each wrapped in a CachPack with
 * its expiry. Set and Get both lock that dictionary. Expired entries read as null and are dropped
 * only by the sweep in Set.
 */
#region using...

using System;
using System.Collections.Generic;

using System.Data.Common;

#endregion using...

namespace UpdateImg.Model
{
    public class MyCach
    {
        static readonly Dictionary<string, CachPack> _MapCache = new Dictionary<string, CachPack>();

        public static void Set(string key, object info, DateTime outtime)
        {
            lock (_MapCache)
            {
                _MapCache[key] = new CachPack(info, outtime);
                // The sweep runs after the insert and removes only entries already past OutTime.
                // When none have expired, the map keeps growing.
                if (_MapCache.Count > 50000)
                {
                    List<String> ks = new List<string>();

                    foreach (string k in _MapCache.Keys)
                    {
                        if (_MapCache[k].OutTime < DateTime.Now)
                        {
                            ks.Add(k);
                        }
                    }

                    if (ks.Count > 0)
                    {
                        foreach (String k in ks)
                        {
                            _MapCache.Remove(k);
                        }
                    }
                }
            }
        }

        public static object Get(String key)
        {
            lock (_MapCache)
            {
                if (_MapCache.ContainsKey(key))
                {
                    CachPack pack = _MapCache[key];
                    // An entry that expires exactly now still counts as live. An expired entry
                    // returns null but stays until a sweep removes it.
                    if (pack.OutTime >= DateTime.Now) return pack.Info;
                }
            }

            return null;
        }
    }
}
