/*
 * Opens one LiteDB file and hands out typed views over its named collections. Every record is an
 * Entry, keyed by TKey, or by Guid for the keyless form, and the views share this single
 * LiteDatabase instance.
 */
using System;
using LiteDB;

namespace Get.Common.Cache
{
    /// <summary>
    /// Файл LiteDB с именованными коллекциями кэша
    /// </summary>
    public class DataBase : IDisposable
    {
        private readonly LiteDatabase _db;

        public DataBase(string fileName, int timeout)
        {
            _db = new LiteDatabase(new ConnectionString { Filename = fileName });
            // The timeout argument is in milliseconds and becomes the time LiteDB waits for a lock
            // on the file.
            _db.Timeout = TimeSpan.FromMilliseconds(timeout);
        }

        public LiteDatabaseCollection<TKey, T> CreateNewCollection<TKey, T>(string name)
        {
            return new LiteDatabaseCollection<TKey, T>(_db.GetCollection<LiteDatabaseCollection<TKey, T>.Entry>(name));
        }

        public LiteDatabaseCollection<T> CreateNewCollection<T>(string name)
        {
            // The keyless form reuses the Guid-keyed Entry, so its records have the same shape as
            // a collection created with TKey = Guid.
            return new LiteDatabaseCollection<T>(_db.GetCollection<LiteDatabaseCollection<Guid, T>.Entry>(name));
        }

        public void Dispose()
        {
            _db.Dispose();
        }
    }
}
