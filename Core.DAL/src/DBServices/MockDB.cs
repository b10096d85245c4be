/*
 * Lazy per-type singleton list like the one in the Mock namespace, but a separate type. Its lists
 * are therefore distinct from the ones the mock repositories use.
 */
using System.Collections.Generic;

namespace Core.DAL.DBServices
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
        /// The instance is built on first access and then reused for every later call with the same
        /// T.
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

    public class EmptyClass
    {
        public EmptyClass() { }
    }
}
