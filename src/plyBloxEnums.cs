namespace plyBloxKit
{
    /// <summary>
    /// What a block's Run tells the block chain: go on (OK), stop with an error (Error, unless the
    /// block's stopAllOnError is off), or leave the chain (Exit, Break, Continue).
    /// </summary>
    public enum BlockReturn
    {
        OK,
        Error,
        Exit,
        Break,
        Continue
    }

    /// <summary>
    /// How a block is used: an Action runs in a chain, a Variable or Condition gives a value to
    /// another block's field, and a Container runs its child blocks.
    /// </summary>
    public enum BlockType
    {
        Action,
        Variable,
        Condition,
        Container
    }

    /// <summary>
    /// The kind of a saved block field in plyBloxData. Custom, Array, plyBlock, GameObject and
    /// UnityObject data hold an index into the matching list rather than the value itself.
    /// </summary>
    public enum FieldDataType
    {
        Unknown,
        Custom,
        Enum,
        Bool,
        Char,
        Int,
        Float,
        String,
        Rect,
        Vector2,
        Vector3,
        Color,
        plyBlock,
        GameObject,
        UnityObject,
        Array
    }

    /// <summary>
    /// The kind of value a plyVar holds. The first eight are the ones variables are encoded with
    /// (codes 0 to 7); the others hold objects.
    /// </summary>
    public enum VariableType
    {
        Bool,
        Int,
        Float,
        String,
        Vector2,
        Vector3,
        Color,
        Rect,
        GameObject,
        Component,
        UnityObject,
        Blox,
        SystemObject
    }
}
