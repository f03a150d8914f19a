public interface IScrollingMeasurements
{
}
