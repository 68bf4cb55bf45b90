/*
 * Pairs a cached object with the time it expires. MyCach stores one of these per key and compares
 * OutTime against the current time.
 */
using System;

namespace UpdateImg.Model
{
    public class CachPack
    {
        public object Info { get { return this._Info; } }

        public DateTime OutTime { get { return this._OutTime; } }

        readonly object _Info = null;
        readonly DateTime _OutTime = DateTime.Now.AddHours(1);

        public CachPack(object info, DateTime outTime)
        {
            this._Info = info;
            this._OutTime = outTime;
        }

    }
}
