/*
 * Lists the time ranges a log view can filter on: four preset spans and SpecifyDates.
 */
namespace BuCoClient.Views.Interfaces
{
    public enum LogViewTimeFilterType
    {
        LastHour,
        Today,
        Last24Hours,
        LastWeek,
        SpecifyDates
    }
}
