/*
 * Works out the platform's chipset and the source and ratio of its PCI bus clock on first use,
 * then keeps the answers. Each public property calls Init, which takes a lock owned by this
 * instance and maps the processor codename to a chipset. Init then asks the BIOS for the SMBus
 * clock device of each clock kind and picks the PCI frequency source from what it gets back. A
 * flag set at the end of Init stops later calls from repeating the work.
 */
using System;
using System.Collections.Generic;
using BiosAccessLib;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;

namespace Intel.PerfTune.ServerUtilities
{
	public class PlatformDetails : IPlatformDetails
	{
		/// <summary>
		/// Each value is passed as a byte to GetSmbusClockDevice to ask for one clock device; Init
		/// loops over all three.
		/// </summary>
		private enum ClockImplementationType : byte
		{
			HOST		= 0x00,
			PCI_EXPRESS	= 0x01,
			PCI			= 0x02
		};

        public PlatformDetails()
		{ }

        public PCIFrequencySource PCISource
        {
            get
            {
                Init();
                return pciSource;
            }
        }

        public float PCIRatio
        {
            get
            {
                Init();
                return pciRatio;
            }
        }

        public ChipsetType Chipset
        {
            get
            {
                Init();
                return chipset;
            }
        }

        private PCIFrequencySource pciSource;
        /// <summary>
        /// The value stays 1.0 when no clock device supplies a ratio, and also when no derived
        /// source is found.
        /// </summary>
        private float pciRatio = 1.0f;

		private void Init()
		{
            // The lock makes concurrent first callers wait while one thread does the work.
            // initialized is set only after all the work finishes, so if a BIOS call throws, the
            // next property access starts the work over.
            lock (theLock)
            {
                if (!initialized)
                {
                    // A codename with no match is logged and gives UNKNOWN; the chipset plays no
                    // part in the clock search below.
                    switch (ProcessorDetails.ProcessorDetails.Codename)
                    {
                        case "Bloomfield":
                        case "Gulftown":
                            this.chipset = ChipsetType.TYLERSBURG;
                            break;

                        case "Lynnfield":
                        case "Clarksfield":
                            this.chipset = ChipsetType.IBEX_PEAK;
                            break;

                        default:
                            LoggerBase<Logger>.TraceWarn("Unable to match a chipset to Processor Codename {0}", ProcessorDetails.ProcessorDetails.Codename);
                            this.chipset = ChipsetType.UNKNOWN;
                            break;
                    }

                    BiosAccessLib.BiosTableAccess biosAccess = new BiosTableAccessClass();
                    SmbusClockDevice smbusClockHost = null;
                    Dictionary<ClockImplementationType, SmbusClockDevice> smbusClockList = new Dictionary<ClockImplementationType, SmbusClockDevice>();
                    LoggerBase<Logger>.Trace("Enumerating SMBus Clock devices");
                    foreach (ClockImplementationType cit in Enum.GetValues(typeof(ClockImplementationType)))
                    {
                        biosAccess.GetSmbusClockDevice((byte)cit, out smbusClockHost);
                        // Each clock kind gets a key, possibly with a null device, so the lookups
                        // below can index the dictionary directly.
                        smbusClockList[cit] = smbusClockHost;
                    }

                    LoggerBase<Logger>.Trace("Determining PCI frequency source");

                    // A dedicated PCI clock device wins, with a ratio of 1. Otherwise a host clock
                    // that derives the PCI clock is preferred over a PCIe one. If neither derives
                    // it, pciSource keeps its default value and pciRatio stays 1.0.
                    if (smbusClockList[ClockImplementationType.PCI] == null)
                    {
                        if ((smbusClockList[ClockImplementationType.HOST] != null) && (smbusClockList[ClockImplementationType.HOST].PciDerivedClock))
                        {
                            this.pciSource = PCIFrequencySource.HostClockFrequency;
                            this.pciRatio = smbusClockList[ClockImplementationType.HOST].PciClockRatio;
                            LoggerBase<Logger>.Trace("PCI bus frequency is derived from HCF with a ratio of " + pciRatio);
                        }
                        else if (smbusClockList[ClockImplementationType.PCI_EXPRESS] != null && (smbusClockList[ClockImplementationType.PCI_EXPRESS].PciDerivedClock))
                        {
                            this.pciSource = PCIFrequencySource.PCIe;
                            this.pciRatio = smbusClockList[ClockImplementationType.PCI_EXPRESS].PciClockRatio;
                            LoggerBase<Logger>.Trace("PCI bus frequency is derived from PCIe with a ratio of " + pciRatio);
                        }
                    }
                    else
                    {
                        this.pciSource = PCIFrequencySource.PCI;
                        this.pciRatio = 1.0f;
                        LoggerBase<Logger>.Trace("PCI bus frequency is not derived");
                    }

                    initialized = true;
                }
            }
		}
        private bool initialized;
        private ChipsetType chipset;

        private Object theLock = new Object();
	}
}
