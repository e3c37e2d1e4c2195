// Stand-in for UnityEngine.EventSystems' handler interfaces (the click a host sends to a Button or Toggle).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
