/*
 * Declares two bit-flag enums whose members combine with bitwise OR; each Default is itself a
 * preset combination.
 */
using System;

namespace Gardaria.WordHub.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is 7, from Access 1, Assign 2 and fixed-signature instantiation 4.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is 3, the sum of Itself 1 and Members 2.
        /// </summary>
        WithMembers = Itself | Members
    }
}
