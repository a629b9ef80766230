/*
 * Holds eleven unsigned 16-bit settings for left and right channels, each exposed through a plain
 * get/set property with no range checks. The constructor sets defaults, and Clone makes an
 * independent copy by writing the object into a memory stream with DataContractSerializer and
 * reading it back. Two private helpers convert between numbers and strings of binary digits.
 */
using System;
using System.Windows.Forms;   
using System.IO;  
using System.Runtime.Serialization;

namespace LV3327
{
    /// <summary>
    /// The [Serializable] mark lets DataContractSerializer in CloneHelper copy the private fields.
    /// </summary>
    [Serializable]
    public class SAVE_DATA
    {
        private UInt16 LR_Sync;
        private UInt16 InputSelector_L;
        private UInt16 InputSelector_R;
        private UInt16 Volume_L;
        private UInt16 Volume_R;
        private UInt16 Laudness;
        private UInt16 Testing;
        private UInt16 OutputSelector_L;
        private UInt16 OutputSelector_R;
        private UInt16 OutputGain_L;
        private UInt16 OutputGain_R;

        /// <summary>
        /// Only the volume fields start non-zero, at 160. The output gain fields are not assigned
        /// here, so they keep the UInt16 default of 0.
        /// </summary>
        public SAVE_DATA()
        {
            LR_Sync = 0;
            InputSelector_L = 0;
            InputSelector_R = 0;
            Volume_L = 160;
            Volume_R = 160;
            Laudness = 0;
            Testing = 0;
            OutputSelector_L = 0;
            OutputSelector_R = 0;
        }

        /// <summary>
        /// Returns a new instance rather than a shared reference, so changes to the copy leave this
        /// object untouched.
        /// </summary>
        public SAVE_DATA Clone() {
            return CloneHelper.Clone(this);
        }

        /// <summary>
        /// Reads the string as binary, most significant digit first, adding 2 to the power of each
        /// set digit's place. Any character other than "0" counts as a one. For "101" this gives 4
        /// + 0 + 1 = 5, and an empty string gives 0.
        /// </summary>
        private int b2d(string bin)
        {
            int i;
            int s = 0;
            for (i=0;i<bin.Length;i++)
            {
                if (bin.Substring(i,1)!="0") s+=(int)Math.Pow(2,bin.Length-1-i);
            }
            return s;
        }
        /// <summary>
        /// Builds the digits from the lowest bit up, putting each new one in front, then pads with
        /// leading zeros to Len. For Value 5 and Len 8 the string grows "1", "01", "101"; the loop
        /// stops because 8 &gt; 5, and padding gives "00000101". Value 0 skips the loop and yields
        /// Len zeros. A result longer than Len is not cut.
        /// </summary>
        private String Convert10to2(UInt16 Value, int Len)
        {
            UInt16 i = 0;
            String ret = "";
            while (Value >= Math.Pow(2,i))
            { 
                if ((Value & (long)Math.Pow(2,i))!=0)
                {
                    ret = "1"+ret;
                }else
                {
                    ret = "0"+ret;
                }
                i++;      
            }
            ret = ret.PadLeft(Len,'0');
            return ret;
        }
        
        public UInt16 LRSync
        {
            get
            {
                return LR_Sync;
            }
            set
            {
                LR_Sync = value;
            }
        }
        public UInt16 Input_Selector_L
        {
            get
            {
                return InputSelector_L;
            }
            set
            {
                InputSelector_L = value;
            }
        }
        public UInt16 Input_Selector_R
        {
            get
            {
                return InputSelector_R;
            }
            set
            {
                InputSelector_R = value;
            }
        }
        public UInt16 Volume_control_L
        {
            get
            {
                return Volume_L;
            }
            set
            {
                Volume_L = value;
            }
        }
        public UInt16 Volume_control_R
        {
            get
            {
                return Volume_R;
            }
            set
            {
                Volume_R = value;
            }
        }
        public UInt16 Laudness_Control
        {
            get
            {
                return Laudness;
            }
            set
            {
                Laudness = value;
            }
        }
        public UInt16 Testing_Mode
        {
            get
            {
                return Testing;
            }
            set
            {
                Testing = value;
            }
        }
        public UInt16 Output_Selector_L
        {
            get
            {
                return OutputSelector_L;
            }
            set
            {
                OutputSelector_L = value;
            }
        }
        public UInt16 Output_Selector_R
        {
            get
            {
                return OutputSelector_R;
            }
            set
            {
                OutputSelector_R = value;
            }
        }
        public UInt16 Output_Gain_L
        {
            get
            {
                return OutputGain_L;
            }
            set
            {
                OutputGain_L = value;
            }
        }
        public UInt16 Output_Gain_R
        {
            get
            {
                return OutputGain_R;
            }
            set
            {
                OutputGain_R = value;
            }
        }
               
    }

    public class CloneHelper
    {
        public static T Clone<T>(T target)
        {
            Object cloneObj = null;
            using (MemoryStream tempStream = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(tempStream, target);
                // Rewinds the stream after writing. Without this, ReadObject would start at the
                // end and find nothing to read.
                tempStream.Position = 0;
                cloneObj = serializer.ReadObject(tempStream);
            }
            return (T)cloneObj;
        }
    }
    
}
