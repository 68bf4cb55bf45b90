// Stand-in for the ServiceStack.Redis client, which no package registry here serves. It holds only
// the members that MyWebListener calls and stores for real in a Redis server through
// StackExchange.Redis.
using System;
using StackExchange.Redis;
using Tools;

namespace ServiceStack.Redis
{
    public interface IRedisClient
    {
        long Db { get; set; }

        bool Set<T>(string key, T value);
    }

    public class RedisClient : IRedisClient
    {
        private readonly string _Host;
        private readonly int _Port;
        private ConnectionMultiplexer _Conn;

        /// <summary>No connection is made until the first command, as with the original client.</summary>
        public RedisClient(string host, int port)
        {
            _Host = host;
            _Port = port;
        }

        public long Db { get; set; }

        /// <summary>Stores the value under key in database Db; a string as it is, anything else as JSON.</summary>
        public bool Set<T>(string key, T value)
        {
            lock (this)
            {
                if (_Conn == null) _Conn = ConnectionMultiplexer.Connect(_Host + ":" + _Port);
            }
            object o = value;
            string text = o as string ?? PublicMethod._Jserialize.Serialize(o);
            return _Conn.GetDatabase((int)Db).StringSet(key, text);
        }
    }

    public class RedisClientManagerConfig
    {
        public int MaxWritePoolSize { get; set; }

        public int MaxReadPoolSize { get; set; }

        public bool AutoStart { get; set; }

        public long DefaultDb { get; set; }
    }

    /// <summary>Holds the hosts and pool settings; nothing in the program asks it for a client.</summary>
    public class PooledRedisClientManager
    {
        public PooledRedisClientManager(string[] readWriteHosts, string[] readOnlyHosts, RedisClientManagerConfig config)
        {
            ReadWriteHosts = readWriteHosts;
            ReadOnlyHosts = readOnlyHosts;
            Config = config;
        }

        public string[] ReadWriteHosts { get; private set; }

        public string[] ReadOnlyHosts { get; private set; }

        public RedisClientManagerConfig Config { get; private set; }
    }
}
