/*
 * Defines the data types that describe SMBus settings as masked writes. SmbusBlockSetting is one
 * byte write with a register, an and-mask, an or-mask and an ignore-on-read flag, and
 * SmbusSetting<T> is the same with a command byte and masks of type T. The two init-data classes
 * keep a list of these and expose its fields as parallel arrays or lists in list order. Equality
 * is by value for the single settings and for the block init data, where order matters, and by
 * reference for SmbusSettingsInitData<T>; the == operators go through object.Equals, so null
 * operands compare without throwing.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;

    public class SmbusBlockSetting
    {
        /// <summary>
        /// index is the register. When reads are matched, only the bits set in andMask are
        /// compared, against the same bits of orMask, and ignoreOnRead leaves the write out of that
        /// check.
        /// </summary>
        public byte index; 
        public byte andMask;
        public byte orMask;
        public bool ignoreOnRead;

        public SmbusBlockSetting() { index = 0; andMask = 0; orMask = 0; ignoreOnRead = false; }

        public SmbusBlockSetting(byte localIndex, byte localAndMask, byte localOrMask)
        { index = localIndex;  andMask = localAndMask; orMask = localOrMask; ignoreOnRead = false;  }

        public SmbusBlockSetting(byte localIndex, byte localAndMask, byte localOrMask, bool localIgnoreOnRead)
        { index = localIndex; andMask = localAndMask; orMask = localOrMask; ignoreOnRead = localIgnoreOnRead; }


        /// <summary>
        /// XOR of the four field hashes, so equal settings hash alike; settings that differ only by
        /// having andMask and orMask swapped also collide.
        /// </summary>
        public override int GetHashCode()
        {
            return index.GetHashCode() ^ andMask.GetHashCode() ^ orMask.GetHashCode() ^ ignoreOnRead.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var a = obj as SmbusBlockSetting;
            // Casting to object makes this a plain reference check for null rather than a call to
            // the overloaded ==.
            if ((object)a == null) return false;
            if (index != a.index) return false; //Index, andMask, orMask.
            if (andMask != a.andMask) return false;
            if (orMask != a.orMask) return false;
            if (ignoreOnRead != a.ignoreOnRead) return false;
            return true;
        }

        /// <summary>
        /// Handles null operands, then calls Equals on a.
        /// </summary>
        public static bool operator ==(SmbusBlockSetting a, SmbusBlockSetting b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(SmbusBlockSetting a, SmbusBlockSetting b)
        {
            return !(a == b);
        }
    }

    public class SmbusSetting<T>
    {
        public byte smbusCommand;
        /// <summary>
        /// When T is a reference type, the masks must be non-null, as GetHashCode and Equals call
        /// methods on them.
        /// </summary>
        public T andMask;
        public T orMask;
        public bool ignoreOnRead;

        public SmbusSetting() { smbusCommand = 0; andMask = default(T); orMask = default(T); ignoreOnRead = false; }

        public SmbusSetting(byte localCommand, T localAndMask, T localOrMask) 
        { smbusCommand = localCommand; andMask = localAndMask; orMask = localOrMask; ignoreOnRead = false;  }
        
        public SmbusSetting(byte localCommand, T localAndMask, T localOrMask, bool localIgnoreOnRead) 
        { smbusCommand = localCommand; andMask = localAndMask; orMask = localOrMask; ignoreOnRead = localIgnoreOnRead; }


        public override int GetHashCode()
        {
            // Same XOR scheme as the block setting, over the command byte and the T masks.
            return smbusCommand.GetHashCode() ^ andMask.GetHashCode() ^ orMask.GetHashCode() ^ ignoreOnRead.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var a = obj as SmbusSetting<T>;
            if ((object)a == null) return false;
            // Fields are compared with Equals, so for the masks the result follows T's own Equals.
            if (smbusCommand.Equals(a.smbusCommand) && 
                andMask.Equals(a.andMask) && 
                orMask.Equals(a.orMask) && 
                ignoreOnRead.Equals(a.ignoreOnRead))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// As with the block setting, null operands are handled before calling Equals.
        /// </summary>
        public static bool operator ==(SmbusSetting<T> a, SmbusSetting<T> b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(SmbusSetting<T> a, SmbusSetting<T> b)
        {
            return !(a == b);
        }
    }

    public class SmbusBlockSettingsInitData
    {
        /// <summary>
        /// Entries in write order; Equals and the Indexes, AndMasks and OrMasks arrays all follow
        /// this order. It is null when the collection constructor is given null, and members that
        /// read it then throw NullReferenceException.
        /// </summary>
        public List<SmbusBlockSetting> settings;
        /// <summary>
        /// Not part of Equals or GetHashCode, so two instances that differ only here are equal.
        /// </summary>
        public byte m_SmbusCommand;

        public SmbusBlockSettingsInitData()
        {
            settings = new List<SmbusBlockSetting>();
        }

        /// <summary>
        /// A List is stored, not copied, so later changes by the caller show up here; any other
        /// ICollection is copied into a new List.
        /// </summary>
        public SmbusBlockSettingsInitData(ICollection<SmbusBlockSetting> initSettings)
            : this()
        {
            settings = (initSettings as List<SmbusBlockSetting>) ?? (initSettings != null ? new List<SmbusBlockSetting>(initSettings) : null);
        }

        /// <summary>
        /// The arrays are copied into byte arrays with Array.CopyTo and zipped by position.
        /// IndexArray's length sets the count, so shorter mask arrays throw
        /// IndexOutOfRangeException and longer ones are cut short. Example: indexes {4, 5},
        /// and-masks {0xF0, 0x0F} and or-masks {0x10, 0x01} give (4, 0xF0, 0x10) and (5, 0x0F,
        /// 0x01).
        /// </summary>
        public SmbusBlockSettingsInitData(
            Array IndexArray,
            Array AndMasks,
            Array OrMasks)
            : this()
        {
            var localIndexArray = new byte[IndexArray.Length];
            var localAndMasks = new byte[AndMasks.Length];
            var localOrMasks = new byte[OrMasks.Length];

            IndexArray.CopyTo(localIndexArray, 0);
            AndMasks.CopyTo(localAndMasks, 0);
            OrMasks.CopyTo(localOrMasks, 0);

            for (int i = 0; i < IndexArray.Length; i++)
            {
                settings.Add(new SmbusBlockSetting(localIndexArray[i], localAndMasks[i], localOrMasks[i]));
            }
         }

        public SmbusBlockSettingsInitData(
            Array IndexArray, 
            Array AndMasks, 
            Array OrMasks, 
            Array IgnoreOnReadArray)
            :this()
        {
            var localIndexArray = new byte[IndexArray.Length];
            var localAndMasks = new byte[AndMasks.Length];
            var localOrMasks = new byte[OrMasks.Length];
            // The flags are copied as ints, and any nonzero value becomes true; e.g. {0, 1, 2}
            // gives false, true, true.
            var localIgnoreOnReadArray = new int[IgnoreOnReadArray.Length];

            IndexArray.CopyTo(localIndexArray, 0);
            AndMasks.CopyTo(localAndMasks, 0);
            OrMasks.CopyTo(localOrMasks, 0);
            IgnoreOnReadArray.CopyTo(localIgnoreOnReadArray, 0);

            for (int i = 0; i < IndexArray.Length; i++)
            {
                settings.Add(new SmbusBlockSetting(localIndexArray[i], localAndMasks[i], localOrMasks[i], Convert.ToBoolean(localIgnoreOnReadArray[i])));
            }
        }

        /// <summary>
        /// Each getter builds a new array from settings, so changing the result doesn't change the
        /// settings; ignoreOnRead has no such array.
        /// </summary>
        public byte[] Indexes
        {
            get
            {
                var localArray = new byte[settings.Count];
                
                for (int i = 0; i < settings.Count; i++)
                {
                    localArray[i] = settings[i].index;
                }
                return localArray;
            }
        }

        public byte[] AndMasks
        {
            get
            {
                var localArray = new byte[settings.Count];

                for (int i = 0; i < settings.Count; i++)
                {
                    localArray[i] = settings[i].andMask;
                }
                return localArray;
            }
        }

        public byte[] OrMasks
        {
            get
            {
                var localArray = new byte[settings.Count];

                for (int i = 0; i < settings.Count; i++)
                {
                    localArray[i] = settings[i].orMask;
                }
                return localArray;
            }
        }

        /// <summary>
        /// Hashes the settings in order, matching Equals; m_SmbusCommand is not hashed, as Equals
        /// does not compare it.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing. For two
            // settings with hashes h1 and h2, the result is (2 * 31 + h1) * 31 + h2; null entries
            // count as 0.
            unchecked
            {
                int hash = settings.Count;
                foreach (var s in settings)
                {
                    hash = hash * 31 + (s == null ? 0 : s.GetHashCode());
                }
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            var a = obj as SmbusBlockSettingsInitData;
            if ((object)a == null) return false;
            else
            {
                // Settings are compared pairwise by position with the overloaded !=, so the same
                // entries in another order are unequal, and null entries compare without throwing.
                if (settings.Count == a.settings.Count)
                {
                    for (int i = 0; i < settings.Count; i++)
                    {
                        if (settings[i] != a.settings[i]) return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator ==(SmbusBlockSettingsInitData a, SmbusBlockSettingsInitData b)
        {
            // Static object.Equals returns true for two nulls and false for one null before it
            // calls Equals.
            return Equals(a, b);
        }

        public static bool operator !=(SmbusBlockSettingsInitData a, SmbusBlockSettingsInitData b)
        {
            return !Equals(a, b);
        }
    }

    public class SmbusSettingsInitData<T>
    {
        /// <summary>
        /// The SmbusCommand, AndMask and OrMask getters return this list's fields as new lists in
        /// the same order.
        /// </summary>
        public List<SmbusSetting<T>> settings;

        public SmbusSettingsInitData()
        {
            settings = new List<SmbusSetting<T>>();
        }

        /// <summary>
        /// Same shared-list and copy rules as the block variant's constructor.
        /// </summary>
        public SmbusSettingsInitData(ICollection<SmbusSetting<T>> initSettings)
            : this()
        {
            settings = (initSettings as List<SmbusSetting<T>>) ?? (initSettings != null ? new List<SmbusSetting<T>>(initSettings) : null);
        }

        public List<byte> SmbusCommand
        {
            get
            {
                var localList = new List<byte>();
                for (var i = 0; i < settings.Count; i++)
                { localList.Add(settings[i].smbusCommand); }
                return localList;
            }
        }

        public List<T> AndMask
        {
            get
            {
                var localList = new List<T>();
                for (var i = 0; i < settings.Count; i++)
                { localList.Add(settings[i].andMask); }
                return localList;
            }
        }

        public List<T> OrMask
        {
            get
            {
                var localList = new List<T>();
                for (var i = 0; i < settings.Count; i++)
                { localList.Add(settings[i].orMask); }
                return localList;
            }
        }

        /// <summary>
        /// List&lt;T&gt; does not override GetHashCode, so this hashes the list's identity:
        /// instances wrapping the same List, as the collection constructor allows, hash alike even
        /// though == tells them apart. A null list throws.
        /// </summary>
        public override int GetHashCode()
        {
            return settings.GetHashCode();
        }

        /// <summary>
        /// No Equals override exists, so this is reference equality; null operands are handled.
        /// </summary>
        public static bool operator ==(SmbusSettingsInitData<T> a, SmbusSettingsInitData<T> b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(SmbusSettingsInitData<T> a, SmbusSettingsInitData<T> b)
        {
            return !Equals(a, b);
        }

    }
}
