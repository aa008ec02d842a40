/*
 * Rebuilds a list of immunisation keys from four parallel strings of integers, pairing the values
 * at each position into one record of encounter, count, type and segment. Each string is parsed on
 * its own by Utils.IntArrayFromString. All four arrays must have the same length or the whole call
 * throws, because position i in every string must describe the same immunisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renmera.Common;

namespace RenleRio.Common
{
    public class ImmunisationId
    {
        public int EncounterId;
        public int ImmunisationCount;
        public int ImmunisationTypeId;
        public int SegmentId;

        public ImmunisationId(int encounterId, int immunisationCount, int immunisationTypeId, int segmentId)
        {
            EncounterId = encounterId;
            ImmunisationCount = immunisationCount;
            ImmunisationTypeId = immunisationTypeId;
            SegmentId = segmentId;
        }

        /// <summary>
        /// Example: if the strings parse to [10,11], [1,2], [5,6] and [3,4], the result is two
        /// records, (10,1,5,3) and (11,2,6,4).
        /// </summary>
        public static List<ImmunisationId> MakeImmunisationIds(string immunisationIdsEncounterIDs, string immunisationIdsImmunisationCounts, string immunisationIdsImmunisationTypeIds, string immunisationIdsSegmentIDs) {

            int[] encounterIDs = Utils.IntArrayFromString(immunisationIdsEncounterIDs);
            int[] immunisationCounts = Utils.IntArrayFromString(immunisationIdsImmunisationCounts);
            int[] immunisationTypeIds = Utils.IntArrayFromString(immunisationIdsImmunisationTypeIds);
            int[] segmentIds = Utils.IntArrayFromString(immunisationIdsSegmentIDs);

            // Comparing each array against encounterIDs is enough to prove all four lengths agree;
            // the message quotes the raw input strings so the mismatch can be traced.
            if (encounterIDs.Length != immunisationCounts.Length || encounterIDs.Length != immunisationTypeIds.Length || encounterIDs.Length != segmentIds.Length)
            {
                throw new Exception(String.Format("Immunisation array lengths are inconsistent (EncounterIDs='{0}', Counts='{1}', TypeIds='{2}', SegmentIds='{3}')",
                    immunisationIdsEncounterIDs, immunisationIdsImmunisationCounts, immunisationIdsImmunisationTypeIds, immunisationIdsSegmentIDs));
            }

            // The index overload of Select supplies i, so each encounter id is joined with the
            // other three arrays' values at the same position.
            return encounterIDs.Select((t, i) => new ImmunisationId(t, immunisationCounts[i], immunisationTypeIds[i], segmentIds[i])).ToList();
        }
    }
}
