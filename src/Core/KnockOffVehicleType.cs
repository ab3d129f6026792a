/*
 * Lists the three KnockOffVehicleType values: Default, Never and Always.
 */
namespace BodyguardMod.Core
{
    public enum KnockOffVehicleType { Default, Never, Always }
}
