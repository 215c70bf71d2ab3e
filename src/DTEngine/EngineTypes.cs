using EngineLib;

namespace DTEngine
{
    /// <summary>
    /// The engine's BOOL values.
    /// </summary>
    public enum BoolType
    {
        FALSE = 0,
        TRUE = 1
    }

    /// <summary>
    /// Node types as INode.Type reports them.
    /// </summary>
    public static class ENUM_NODE_TYPE
    {
        public const ImageType NODE_TYPE_PARENT = ImageType.itFolder;
    }
}
