// UniRx's Unit: the value of streams that carry no data (UniRx, over System.Reactive).
namespace UniRx
{
    public struct Unit
    {
    }
}
