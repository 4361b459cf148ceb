/*
 * A serializable record that pairs a patch number with a query string, both set once through the
 * constructor.
 */
using System;
using UnityEngine;

namespace Zentabex
{
    [Serializable]
    public class DBPatch
    {
        public int patchId;
        public string query;

        public DBPatch(int patchId, string query)
        {
            this.patchId = patchId;
            this.query = query;
        }
    }
}
