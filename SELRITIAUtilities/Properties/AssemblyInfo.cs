using System.Runtime.CompilerServices;

// CAInstall (SELRITIA.Install) sets IntelMotherboard.IsValidationBypassed, whose setter is internal.
[assembly: InternalsVisibleTo("SELRITIA.Install")]
