/*
 * Checks SAVE_DATA's defaults, 160 for both volumes and 0 for the nine other fields, and that
 * Clone copies every field into an object whose changes leave the original alone.
 */
using System;
using Xunit;

namespace LV3327.Tests
{
    public class SAVE_DATATests
    {
        [Fact]
        public void DefaultsAndCloneCarryEveryFieldIntoAnIndependentCopy()
        {
            SAVE_DATA data = new SAVE_DATA();
            Assert.Equal(160, data.Volume_control_L);
            Assert.Equal(160, data.Volume_control_R);
            Assert.Equal(new UInt16[9], Others(data));

            // Distinct values 1 to 11 make any field copied into the wrong place show up in the
            // comparison.
            data.LRSync = 1;
            data.Input_Selector_L = 2;
            data.Input_Selector_R = 3;
            data.Volume_control_L = 4;
            data.Volume_control_R = 5;
            data.Laudness_Control = 6;
            data.Testing_Mode = 7;
            data.Output_Selector_L = 8;
            data.Output_Selector_R = 9;
            data.Output_Gain_L = 10;
            data.Output_Gain_R = 11;
            SAVE_DATA copy = data.Clone();
            Assert.Equal(4, copy.Volume_control_L);
            Assert.Equal(5, copy.Volume_control_R);
            // Expected values follow Others' order, which skips 4 and 5, the volumes checked
            // above.
            Assert.Equal(new UInt16[] { 1, 2, 3, 6, 7, 8, 9, 10, 11 }, Others(copy));

            copy.Volume_control_L = 99;
            copy.Output_Gain_R = 99;
            Assert.Equal(4, data.Volume_control_L);
            Assert.Equal(11, data.Output_Gain_R);
        }

        /// <summary>Every field but the two volumes.</summary>
        private static UInt16[] Others(SAVE_DATA d)
        {
            // The volumes are left out because their default is 160, so the nine defaults compare
            // with a zeroed array.
            return new UInt16[] { d.LRSync, d.Input_Selector_L, d.Input_Selector_R, d.Laudness_Control, d.Testing_Mode,
                d.Output_Selector_L, d.Output_Selector_R, d.Output_Gain_L, d.Output_Gain_R };
        }
    }
}
