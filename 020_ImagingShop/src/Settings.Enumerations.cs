/*
 * Declares the choices for an update period and for a text case change, numbered from zero in
 * declared order.
 */
namespace ImagingShop
{
	public enum UpdatePeriod
	{
		EveryStart,
		EveryDay,
		EveryWeek,
		EveryMonth,
		EveryYear,
		Never
	} //enum UpdatePeriod

    public enum CaseChange
    {
        NoChange,
        ToUpper,
        ToLower
    } //enum CaseChange
}
