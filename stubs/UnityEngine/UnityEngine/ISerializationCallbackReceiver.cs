// Stand-in for the Unity engine: ISerializationCallbackReceiver, told before its fields are copied out and after they are copied in.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
