public interface IScrolling
{
}
