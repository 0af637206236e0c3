using System;
using System.Collections.Generic;
using System.Reflection;
using plyBloxKit;
using plyCommon;

/// <summary>
/// Does the editor's part: links blocks into events and saves the events into a state with
/// plyBloxData.Serialize, handing in each block type's plyBlock attribute and plyBlockField fields.
/// </summary>
static class Editor
{
    /// <summary>
    /// An event whose name and ident are the same, with the blocks chained in order.
    /// </summary>
    public static plyEvent Event(string name, params plyBlock[] chain)
    {
        plyEvent ev = new plyEvent { name = name, uniqueIdent = name, firstBlock = Link(chain, null) };
        foreach (plyBlock block in chain) Collect(ev.blocks, block);
        return ev;
    }

    /// <summary>
    /// Chains the blocks as the children of the container.
    /// </summary>
    public static T Children<T>(T container, params plyBlock[] children) where T : plyBlock
    {
        container.child = Link(children, container);
        return container;
    }

    static plyBlock Link(plyBlock[] chain, plyBlock owner)
    {
        for (int i = 0; i < chain.Length; i++)
        {
            chain[i].owner = owner;
            if (i > 0) chain[i].prev = chain[i - 1];
            if (i + 1 < chain.Length) chain[i].next = chain[i + 1];
        }
        return chain.Length > 0 ? chain[0] : null;
    }

    /// <summary>
    /// The event's block list holds every block: the chain, children and the blocks in fields.
    /// </summary>
    static void Collect(List<plyBlock> blocks, plyBlock block)
    {
        if (block == null || blocks.Contains(block)) return;
        blocks.Add(block);
        for (plyBlock c = block.child; c != null; c = c.next) Collect(blocks, c);
        foreach (FieldInfo f in Fields(block.GetType()).Keys)
        {
            object value = f.GetValue(block);
            if (value is plyBlock) Collect(blocks, (plyBlock)value);
            if (value is plyBlock[]) foreach (plyBlock b in (plyBlock[])value) Collect(blocks, b);
        }
    }

    /// <summary>
    /// Saves the events into a new state.
    /// </summary>
    public static plyState State(string name, params plyEvent[] events)
    {
        Dictionary<Type, plyBloxData.BlockTypeData> types = new Dictionary<Type, plyBloxData.BlockTypeData>();
        foreach (plyEvent ev in events)
        {
            foreach (plyBlock block in ev.blocks)
            {
                Type t = block.GetType();
                types[t] = new plyBloxData.BlockTypeData { type = t, nfo = t.GetCustomAttribute<plyBlockAttribute>(false), fields = Fields(t) };
            }
        }
        plyState state = new plyState { name = name };
        state.data.Serialize(new List<plyEvent>(events), types);
        return state;
    }

    static Dictionary<FieldInfo, plyBlockFieldAttribute> Fields(Type t)
    {
        Dictionary<FieldInfo, plyBlockFieldAttribute> fields = new Dictionary<FieldInfo, plyBlockFieldAttribute>();
        foreach (FieldInfo f in plyReflectionUtil.GetPublicFields(t))
        {
            plyBlockFieldAttribute attr = f.GetCustomAttribute<plyBlockFieldAttribute>();
            if (attr != null) fields.Add(f, attr);
        }
        return fields;
    }
}
