/*
 * Models one HL7 field as a list of repetitions, each an HL7ComponentList, with 1-based repeat and
 * component indices. The list always holds at least one repetition. The overloads without a repeat
 * index act on repetition 1, and reads past the end return an empty string.
 */
using System.Collections.Generic;

namespace RenleRio.Messaging.HL7
{
    public class HL7Field
    {
        readonly List<HL7ComponentList> _repeatList;

        public HL7Field()
        {
            _repeatList = new List<HL7ComponentList>();
            _repeatList.Add(new HL7ComponentList());
        }

        public int RepeatCount { get { return _repeatList.Count; } }

        public int GetComponentCount(int repeatIndex)
        {
            // A repeat past the end reports 0 components, while an existing repetition reports at
            // least 1.
            if (repeatIndex <= 0)
                throw new HL7Exception("Repeat index must be 1 or greater");
            else if (repeatIndex > RepeatCount)
                return 0;
            else
                return _repeatList[repeatIndex - 1].ComponentCount;
        }

        public void SetValue(int componentIndex, string value)
        {
            SetValue(1, componentIndex, value);
        }

        public void SetValue(int repeatIndex, int componentIndex, string value)
        {
            if (repeatIndex <= 0)
                throw new HL7Exception("Repeat index must be 1 or greater");
            // Missing repetitions are created empty. Setting repeat 3 on a new field adds repeats
            // 2 and 3 before writing.
            while (repeatIndex > RepeatCount)
                _repeatList.Add(new HL7ComponentList());
            _repeatList[repeatIndex - 1].SetComponentValue(componentIndex, value);
        }

        public string GetValue(int componentIndex)
        {
            return GetValue(1, componentIndex);
        }

        public string GetValue(int repeatIndex, int componentIndex)
        {
            var retVal = string.Empty;
            if (repeatIndex <= 0)
                throw new HL7Exception("Repeat index must be 1 or greater");
            if (repeatIndex <= RepeatCount)
                retVal = _repeatList[repeatIndex - 1].GetComponentValue(componentIndex);
            return retVal;
        }

        public void ClearField()
        {
            _repeatList.Clear();
            // An empty repetition is put back so the field still has its one-repetition minimum
            // after clearing.
            _repeatList.Add(new HL7ComponentList());
        }
    }
}
