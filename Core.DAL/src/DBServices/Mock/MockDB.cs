/*
 * Lazily created per-type singleton holding one List<T>. It gives every in-memory repository of
 * the same T a single shared store.
 */
using System.Collections.Generic;

namespace Core.DAL.DBServices.Mock
{
    public class MockDB<T>
    {
        private static MockDB<T> instance;
        public List<T> db;

        private MockDB()
        {
            db = new List<T>();
        }

        /// <summary>
        /// The instance is built on first access and then returned on every later call.
        /// </summary>
        public static MockDB<T> Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MockDB<T>();
                }

                return instance;
            }
        }
    }
}
