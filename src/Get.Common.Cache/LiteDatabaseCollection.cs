/*
 * Keeps values as Entry records in a LiteDB collection, with the key as the record Id, so each key
 * holds at most one value. Writes go through Upsert, which replaces any record with the same Id.
 * Lookups and deletes serialize the key with the global BsonMapper so that it matches the stored
 * Id. The keyless subclass draws a new Guid for every add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;

namespace Get.Common.Cache
{
    /// <summary>
    /// Коллекция LiteDB, в которой объекты хранятся по ключу
    /// </summary>
    public class LiteDatabaseCollection<TKey, T>
    {
        /// <summary>
        /// LiteDB maps a property named Id to the document _id by convention, which makes the key
        /// the primary key.
        /// </summary>
        public class Entry
        {
            public TKey Id { get; set; }
            public T Value { get; set; }
        }

        private readonly ILiteCollection<Entry> _collection;

        internal LiteDatabaseCollection(ILiteCollection<Entry> collection)
        {
            _collection = collection;
        }

        public void AddOrUpdate(TKey key, T item)
        {
            _collection.Upsert(new Entry { Id = key, Value = item });
        }

        public bool TryGetById(TKey key, out T item)
        {
            // FindById takes a BsonValue and gives null when no record has that Id.
            var entry = _collection.FindById(BsonMapper.Global.Serialize(key));
            item = entry != null ? entry.Value : default;
            return entry != null;
        }

        public bool Contains(TKey key)
        {
            return TryGetById(key, out _);
        }

        public List<T> GetAllEntities()
        {
            return _collection.FindAll().Select(e => e.Value).ToList();
        }

        public void Remove(TKey key)
        {
            // An absent key is not an error here, because the result of Delete is discarded.
            _collection.Delete(BsonMapper.Global.Serialize(key));
        }

        public void Remove(T item)
        {
            // Each value is compared with Equals, which for a class T depends on its own override.
            // ToList collects the matches before any deletion starts.
            foreach (var entry in _collection.FindAll().Where(e => Equals(e.Value, item)).ToList())
            {
                Remove(entry.Id);
            }
        }

        public void RemoveAll()
        {
            _collection.DeleteAll();
        }
    }

    /// <summary>
    /// Коллекция LiteDB без ключа
    /// </summary>
    public class LiteDatabaseCollection<T> : LiteDatabaseCollection<Guid, T>
    {
        internal LiteDatabaseCollection(ILiteCollection<Entry> collection) : base(collection)
        {
        }

        /// <summary>
        /// Each call gets a fresh Guid, so it always inserts, and the same item added twice is
        /// stored as two records.
        /// </summary>
        public void AddOrUpdate(T item)
        {
            AddOrUpdate(Guid.NewGuid(), item);
        }
    }
}
