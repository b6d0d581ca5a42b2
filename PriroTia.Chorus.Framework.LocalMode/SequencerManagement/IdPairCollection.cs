/*
 * Stores pairs of program instance id and publisher id, locking on itself for every change. Remove
 * deletes the first matching pair and tells the caller whether the list is now empty. Duplicates
 * are kept, so a pair added twice needs two removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    internal class IdPairCollection
    {
        private List<IdPair> Ids = new List<IdPair>();

        public void Add(Guid programInstanceId, Guid id)
        {
            lock (this)
            {
                Ids.Add(new IdPair() { ProgramInstanceId = programInstanceId, Id = id });
            }
        }

        public bool Remove(Guid programInstanceId, Guid publisherId)
        {
            //return true if this is an empty list.
            lock (this)
            {
                IdPair idPair = Ids.FirstOrDefault(i => i.Id == publisherId && i.ProgramInstanceId == programInstanceId);
                if (idPair != null && !idPair.Id.Equals(Guid.Empty))
                {
                    Ids.Remove(idPair);
                }

                // The result shows whether the list is empty, not whether a pair was found, so
                // calling Remove on an empty list returns true.
                return Ids.Count == 0;
            }
        }

        private class IdPair
        {
            public Guid ProgramInstanceId;
            public Guid Id;
        }
    }
}
