/*
 * Holds the components of one field repetition as a 1-based list. The list always has at least one
 * entry and starts as a single empty string.
 */
using System;
using System.Collections.Generic;

namespace RenleRio.Messaging.HL7
{
    public class HL7ComponentList
    {
        readonly List<string> _componentList;

        public HL7ComponentList()
        {
            _componentList = new List<string>();
            _componentList.Add(string.Empty);
        }

        public int ComponentCount
        {
            get { return _componentList.Count; }
        }

        public void SetComponentValue(int componentIndex, string value)
        {
            if (componentIndex <= 0)
                throw new HL7Exception("Component index must be 1 or greater");
            // Pads with empty components up to the index. Setting index 4 on a one-entry list adds
            // three entries, then writes the fourth.
            while (componentIndex > ComponentCount)
                _componentList.Add(String.Empty);
            _componentList[componentIndex - 1] = value;
        }

        public string GetComponentValue(int componentIndex)
        {
            var retVal = String.Empty;
            if (componentIndex <= 0)
                throw new HL7Exception("Component index must be 1 or greater");
            // An index past the end reads as an empty string instead of throwing.
            if (componentIndex <= ComponentCount)
                retVal = _componentList[componentIndex - 1];
            return retVal;
        }
    }
}
