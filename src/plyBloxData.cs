/*
 * Flattens a list of plyEvent objects and their plyBlock graphs into parallel, Unity-serializable
 * lists of strings, ints, byte arrays and object references, and rebuilds live events and blocks
 * from those lists. Serialize gives every block a global index in event order. It saves each
 * block's selected public fields as FieldData entries: simple values as bytes, and arrays, custom
 * objects, block references and Unity objects as Int32 indices into side tables. It also records
 * prev/next/owner/child links as indices. Deserialize runs in three passes (create events, create
 * blocks, then fill fields and resolve links), keeping null placeholders for types that cannot be
 * found so saved indices stay valid. Resolved types are kept in static caches shared by all
 * instances.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using plyCommon;

namespace plyBloxKit {
    /// <summary>
    /// Provides a serializable data structure representation of a plyBlox events and blocks.
    /// When Blox is loaded the data in here is used to create the equivalent event and block objects.
    /// </summary>
    [Serializable]
    public class plyBloxData {
        /// <summary>
        /// Static, so shared by every plyBloxData instance: maps a saved type string to its
        /// resolved Type. Only successful lookups are stored, so a type that cannot be found is
        /// searched for again on each load.
        /// </summary>
        [NonSerialized] private static readonly Dictionary<string, Type> eventTypeCache = new Dictionary<string, Type>(0);
        [NonSerialized] private static readonly Dictionary<string, Type> blockTypeCache = new Dictionary<string, Type>(0);

        // Event Data
        [SerializeField] private List<string> eventTypes = new List<string>(0);
        /// <summary>
        /// The event lists are indexed by event position: entry e of eventTypes, eventNames,
        /// eventIdents, eventFirstBlock and eventActive all describe the same saved event.
        /// </summary>
        [SerializeField] private List<string> eventNames = new List<string>(0);
        [SerializeField] private List<string> eventIdents = new List<string>(0);
        /// <summary>
        /// Global block index of the event's first block, or -1 when none of the event's own blocks
        /// is its firstBlock.
        /// </summary>
        [SerializeField] private List<int> eventFirstBlock = new List<int>(0);
        // Block Data
        [SerializeField] private List<string> blockTypes = new List<string>(0);
        /// <summary>
        /// Parallel to blockTypes: entry b holds the links of the block with global index b.
        /// </summary>
        [SerializeField] private List<BlockLinks> blockLinks = new List<BlockLinks>(0);
        /// <summary>
        /// blockDataIdx[b] and blockDataCnt[b] mark block b's slice of blockData. For example, if
        /// block 0 saves 3 fields and block 1 saves 2, block 0 gets idx 0, cnt 3 and block 1 gets
        /// idx 3, cnt 2.
        /// </summary>
        [SerializeField] private List<int> blockDataIdx = new List<int>(0);
        [SerializeField] private List<int> blockDataCnt = new List<int>(0);
        [SerializeField] private List<FieldData> blockData = new List<FieldData>(0);
        /// <summary>
        /// Object tables referenced by index from FieldData bytes; each object is stored once, so
        /// two fields pointing at the same GameObject share one entry.
        /// </summary>
        [SerializeField] private List<GameObject> gameObjects = new List<GameObject>(0);
        [SerializeField] private List<UnityEngine.Object> unityObjects = new List<UnityEngine.Object>(0);
        // Array Data
        [SerializeField] private List<FieldData> arrayData = new List<FieldData>(0);
        /// <summary>
        /// A FieldData of type Array holds an index into arrayDataNfo, not into arrayData; that
        /// ArrayNfo entry gives the start and length of the array's elements in arrayData.
        /// </summary>
        [SerializeField] private List<ArrayNfo> arrayDataNfo = new List<ArrayNfo>(0);
        // Custom Object Data
        [SerializeField] private List<FieldData> customData = new List<FieldData>(0);
        /// <summary>
        /// Same scheme for custom objects: a Custom FieldData holds an index into customDataNfo,
        /// whose entry gives the type name and the slice of customData holding the object's fields.
        /// </summary>
        [SerializeField] private List<CustomDataNfo> customDataNfo = new List<CustomDataNfo>(0);
        // Active State Data
        [SerializeField] private List<bool> eventActive = new List<bool>(0);
        /// <summary>
        /// Deserialize reads these only when the list is long enough for the index, so data saved
        /// without active flags leaves the created objects at their own default.
        /// </summary>
        [SerializeField] private List<bool> blockActive = new List<bool>(0);

        /// <summary>
        /// Links are global block indices in the same order as blockTypes, with -1 for no link;
        /// eventIdx indexes the event lists.
        /// </summary>
        [Serializable]
        public class BlockLinks {
            public int nextIdx;
            public int prevIdx;
            public int ownerIdx;
            public int childIdx;
            public int eventIdx;

            public BlockLinks Copy() {
                var bl = new BlockLinks();
                bl.nextIdx = this.nextIdx;
                bl.prevIdx = this.prevIdx;
                bl.ownerIdx = this.ownerIdx;
                bl.childIdx = this.childIdx;
                bl.eventIdx = this.eventIdx;
                return bl;
            }
        }

        /// <summary>
        /// The type tag decides how data is decoded. For Array, Custom, plyBlock, GameObject and
        /// UnityObject the bytes hold an Int32 index into a side table rather than the value
        /// itself; name is the field name, or the element position as text for array elements.
        /// </summary>
        [Serializable]
        public class FieldData {
            public FieldDataType type;
            public string name;
            public byte[] data = new byte[0];

            /// <summary>
            /// The byte array is copied element by element, so the copy does not share its buffer
            /// with the source.
            /// </summary>
            public FieldData Copy() {
                var fd = new FieldData();
                fd.type = this.type;
                fd.name = this.name;
                fd.data = new byte[this.data.Length];
                for(int i=0;i<this.data.Length;i++) fd.data[i] = this.data[i];
                return fd;
            }
        }
        /// <summary>
        /// idx is the first element's position in arrayData and size is the element count.
        /// </summary>
        [Serializable]
        public class ArrayNfo {
            public int idx;
            public int size;

            public ArrayNfo Copy() {
                var nfo = new ArrayNfo();
                nfo.idx = this.idx;
                nfo.size = this.size;
                return nfo;
            }
        }
        /// <summary>
        /// typeName is the assembly-qualified name, resolved with Type.GetType on load; idx and
        /// size mark the object's saved fields in customData.
        /// </summary>
        [Serializable]
        public class CustomDataNfo {
            public string typeName;
            public int idx;
            public int size;

            public CustomDataNfo Copy() {
                var nfo = new CustomDataNfo();
                nfo.typeName = this.typeName;
                nfo.idx = this.idx;
                nfo.size = this.size;
                return nfo;
            }
        }

        /// <summary>
        /// Reflection info supplied by the caller of Serialize; only the fields dictionary is read
        /// here, and only public fields found in it are saved.
        /// </summary>
        public class BlockTypeData {
            public Type type;
            public plyBlockAttribute nfo;
            public Dictionary<FieldInfo, plyBlockFieldAttribute> fields = new Dictionary<FieldInfo, plyBlockFieldAttribute>();
        }

        /// <summary>
        /// Running count of fields saved for the block currently in SerializeBlockData, reset per
        /// block. SerializeCustomData keeps its own local counter, so nested custom objects do not
        /// disturb it.
        /// </summary>
        private int fieldsAdded = 0;

        /// <summary>
        /// Builds a new instance with fresh lists. FieldData, BlockLinks and info records are
        /// copied, but GameObject and Unity object entries are added as the same references. Null
        /// entries in arrayData stay null, since arrays of custom types can save null elements.
        /// </summary>
        public plyBloxData Copy() {
            var bd = new plyBloxData();
            bd.eventTypes = new List<string>(0);
            for (int i = 0; i < this.eventTypes.Count; i++) bd.eventTypes.Add(this.eventTypes[i]);
            bd.eventNames = new List<string>(0);
            for (int i = 0; i < this.eventNames.Count; i++) bd.eventNames.Add(this.eventNames[i]);
            bd.eventIdents = new List<string>(0);
            for (int i = 0; i < this.eventIdents.Count; i++) bd.eventIdents.Add(this.eventIdents[i]);
            bd.eventFirstBlock = new List<int>(0);
            for (int i = 0; i < this.eventFirstBlock.Count; i++) bd.eventFirstBlock.Add(this.eventFirstBlock[i]);
            bd.blockTypes = new List<string>(0);
            for (int i = 0; i < this.blockTypes.Count; i++) bd.blockTypes.Add(this.blockTypes[i]);
            bd.blockLinks = new List<BlockLinks>(0);
            for (int i = 0; i < this.blockLinks.Count; i++) bd.blockLinks.Add(this.blockLinks[i].Copy());
            bd.blockDataIdx = new List<int>(0);
            for (int i = 0; i < this.blockDataIdx.Count; i++) bd.blockDataIdx.Add(this.blockDataIdx[i]);
            bd.blockDataCnt = new List<int>(0);
            for (int i = 0; i < this.blockDataCnt.Count; i++) bd.blockDataCnt.Add(this.blockDataCnt[i]);
            bd.blockData = new List<FieldData>(0);
            for (int i = 0; i < this.blockData.Count; i++) bd.blockData.Add(this.blockData[i].Copy());
            bd.gameObjects = new List<GameObject>(0);
            for (int i = 0; i < this.gameObjects.Count; i++) bd.gameObjects.Add(this.gameObjects[i]);
            bd.unityObjects = new List<UnityEngine.Object>(0);
            for (int i = 0; i < this.unityObjects.Count; i++) bd.unityObjects.Add(this.unityObjects[i]);
            bd.arrayData = new List<FieldData>(0);
            for (int i = 0; i < this.arrayData.Count; i++) bd.arrayData.Add(this.arrayData[i] == null ? null : this.arrayData[i].Copy());
            bd.arrayDataNfo = new List<ArrayNfo>(0);
            for (int i = 0; i < this.arrayDataNfo.Count; i++) bd.arrayDataNfo.Add(this.arrayDataNfo[i].Copy());
            bd.customData = new List<FieldData>(0);
            for (int i = 0; i < this.customData.Count; i++) bd.customData.Add(this.customData[i].Copy());
            bd.customDataNfo = new List<CustomDataNfo>(0);
            for (int i = 0; i < this.customDataNfo.Count; i++) bd.customDataNfo.Add(this.customDataNfo[i].Copy());
            bd.eventActive = new List<bool>(0);
            for (int i = 0; i < this.eventActive.Count; i++) bd.eventActive.Add(this.eventActive[i]);
            bd.blockActive = new List<bool>(0);
            for (int i = 0; i < this.blockActive.Count; i++) bd.blockActive.Add(this.blockActive[i]);
            return bd;
        }

        /// <summary>
        /// Replaces every saved list with data built from events. Blocks get global indices in
        /// event order, then each block's fields and links are saved. blockTypeInfoCache must hold
        /// an entry for each block type that has public fields, or the lookup in SerializeBlockData
        /// throws. As a side effect, each block's owningEvent is set to the event whose list holds
        /// it.
        /// </summary>
        public void Serialize(List<plyEvent> events, Dictionary<Type, BlockTypeData> blockTypeInfoCache) {
            var blocks = new List<plyBlock>();      // stores all the blocks which are part of events. lets us loop through all the blocks easily(no need to use recursion)
            var evs = new List<plyEvent>();         // stores all the events. used when serializing the blocks to call IndexOf method instead of FindIndex       
            // All lists start empty, so nothing from an earlier Serialize survives.
            this.eventTypes = new List<string>(this.eventTypes.Count);
            this.eventNames = new List<string>(this.eventTypes.Count);
            this.eventIdents = new List<string>(this.eventTypes.Count);
            this.eventFirstBlock = new List<int>(this.eventTypes.Count);
            this.blockTypes = new List<string>();
            this.blockLinks = new List<BlockLinks>();
            this.blockDataIdx = new List<int>();
            this.blockDataCnt = new List<int>();
            this.blockData = new List<FieldData>();
            this.gameObjects = new List<GameObject>();
            this.unityObjects = new List<UnityEngine.Object>();
            this.arrayData = new List<FieldData>();
            this.arrayDataNfo = new List<ArrayNfo>();
            this.customData = new List<FieldData>();
            this.customDataNfo = new List<CustomDataNfo>();
            this.eventActive = new List<bool>();
            this.blockActive = new List<bool>();
            // Serialize Events. We also collect all the blocks and events for the block serialization step. Doing so for speed.
            for (int e = 0; e < events.Count; e++) {
                plyEvent ev = events[e];
                evs.Add(ev);
                // The type's full name text is stored and later resolved through FindType in
                // GetEventType.
                this.eventTypes.Add(ev.GetType().ToString());
                this.eventNames.Add(ev.name);
                this.eventIdents.Add(ev.uniqueIdent);
                this.eventActive.Add(ev.active);
                this.eventFirstBlock.Add(-1);
                // Global index the next block of this event will get. Example: if event 0 has 2
                // blocks, event 1's blocks get indices 2, 3, and so on, and if its firstBlock sits
                // at position 1 it is recorded as 3.
                int blockIdx = this.blockTypes.Count;
                for (int b = 0; b < ev.blocks.Count; b++) {
                    plyBlock block = ev.blocks[b];
                    blocks.Add(block);
                    this.blockTypes.Add(block.GetType().ToString());
                    this.blockActive.Add(block.active);
                    // Needed before the link pass, which derives eventIdx from owningEvent.
                    block.owningEvent = events[e];
                    if (block == ev.firstBlock) this.eventFirstBlock[e] = blockIdx;
                    blockIdx++;
                }
            }
            // Serialize Blocks. We do this by looping through all the blocks in the blocks list instead of using recursion because we need the parent block to exist before we can serialize its child's XYZ field datas
            for (int b = 0; b < blocks.Count; b++) {
                // Block b's field data starts at the current end of blockData; the count is filled
                // in once its fields are written.
                this.blockDataIdx.Add(this.blockData.Count);
                this.blockDataCnt.Add(0);
                this.blockDataCnt[b] = SerializeBlockData(blocks[b], blockTypeInfoCache, blocks);
                var bl = new BlockLinks();
                // A null link, or a link to a block missing from the collected list, gives -1,
                // which Deserialize turns back into null.
                bl.prevIdx = blocks.IndexOf(blocks[b].prev);
                bl.nextIdx = blocks.IndexOf(blocks[b].next);
                bl.ownerIdx = blocks.IndexOf(blocks[b].owner);
                bl.childIdx = blocks.IndexOf(blocks[b].child);
                bl.eventIdx = evs.IndexOf(blocks[b].owningEvent);
                this.blockLinks.Add(bl);
            }
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// SERIALIZATION HELPER FUNCTIONS ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private int SerializeBlockData(plyBlock b, Dictionary<Type, BlockTypeData> blockTypeInfoCache, List<plyBlock> _savedBlocks) {
            // Saves block b's chosen public fields into blockData and returns how many were added.
            // A block type with no public fields saves nothing and needs no cache entry.
            Type bType = b.GetType();
            FieldInfo[] fields = plyCommon.plyReflectionUtil.GetPublicFields(bType); // we do not cache this because there could be thousands of fields between thousands of blocks and the caching and clearing of the cache would be a waste of memory.
            if (fields.Length == 0) return 0;
            // The indexer throws KeyNotFoundException if the caller's cache lacks this block type.
            BlockTypeData bd = blockTypeInfoCache[bType];
            this.fieldsAdded = 0;
            for (int i = 0; i < fields.Length; i++) {
                plyBlockFieldAttribute bfd;
                // Public fields absent from the cached dictionary are skipped, so they are not
                // restored on load and keep the new block's defaults.
                if (bd.fields.TryGetValue(fields[i], out bfd)) {
                    object fieldValue = fields[i].GetValue(b);
                    FieldData fdata = SerializeField(fields[i], fieldValue, _savedBlocks);
                    // A null result (unsupported type, null custom object) leaves the field out,
                    // and the count covers only entries actually appended.
                    if (fdata != null) {
                        this.blockData.Add(fdata);
                        this.fieldsAdded++;
                    }
                }
            }
            return this.fieldsAdded;
        }
        /// <summary>
        /// Routes a field to array or single-value saving. Single values first try the built-in
        /// types; only a non-null value of another type falls back to saving its public fields as a
        /// custom object. A null custom value returns null, so the field is not saved.
        /// </summary>
        private FieldData SerializeField(System.Reflection.FieldInfo field, object value, List<plyBlock> _savedBlocks) {
            if (field.FieldType.IsArray) { // Array
                Type elementType = field.FieldType.GetElementType();
                if (elementType != null) { // Yes we can handle ANY kind of array (so long as it is one-dimensional)!
                    return SerializeArray(elementType, field.Name, value, _savedBlocks);
                }
            } else { // Single field
                var fd = SerializeTypeData(field.FieldType, field.Name, value, _savedBlocks);
                if (value != null && fd == null) { // Optionally serialize custom class/struct fields. We we require it to have a public no-param constructor when deserializing later on.
                    fd = SerializeCustomData(field.FieldType, field.Name, value, _savedBlocks);
                    if (fd == null) Debug.LogError("Unsupported field type (" + field.FieldType + ")");
                }
                return fd;
            }
            return null;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private FieldData SerializeArray(Type t, String fieldName, object value, List<plyBlock> _savedBlocks) {
            // Saves every element into a temporary list first, then appends them in one step.
            // Saving an element can itself append to arrayData (a custom element with an array
            // field), so adding directly would interleave those nested entries with this array's
            // slice. A null array is saved as zero elements and therefore loads as an empty array.
            Array objArray;
            if (value != null) objArray = (Array)value; else objArray = Array.CreateInstance(t, 0); // Array is null so we load up an empty array of correct type
            var en = objArray.GetEnumerator();
            try {
                var datas = new List<FieldData>();
                int i = 0;
                while (en.MoveNext()) { // loop through all array objects and serialize
                    object v = en.Current;
                    // Element names are their positions; on load elements are placed by order, not
                    // by name.
                    var fd = SerializeTypeData(t, i.ToString(), v, _savedBlocks);
                    if (v != null && fd == null) {
                        fd = SerializeCustomData(t, i.ToString(), v, _savedBlocks);
                        if (fd == null) Debug.LogError("Unsupported field type (" + t + ")");
                    }
                    i++;
                    // A null fd is stored too, keeping each later element at its position.
                    datas.Add(fd);
                }
                int arrIdx = this.arrayDataNfo.Count;
                // idx is taken after the loop, so it points past any nested arrays written while
                // the elements were saved. Example: with 2 entries already in arrayData and 3
                // elements, the info is idx 2, size 3.
                this.arrayDataNfo.Add(new ArrayNfo() { idx = this.arrayData.Count, size = objArray.Length });  // store info about this specific array (idx and size for looking up the array field data)
                this.arrayData.AddRange(datas);
                var fdata = new FieldData();
                fdata.name = fieldName;
                fdata.type = FieldDataType.Array;
                // The returned FieldData holds arrIdx, the position of the info record, which
                // DeserializeArray reads back.
                fdata.data = plyConversionUtil.GetBytes(arrIdx); // we store the index of the array info in the index of the array field data 
                return fdata;
            } catch (Exception e) {
                // Errors are logged and the method returns null, so the field is left out of the
                // block data.
                Debug.LogError(e.ToString());
            } finally {
                // Disposes the enumerator only when it implements IDisposable.
                var disposable = en as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            return null;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private FieldData SerializeCustomData(Type t, string name, object obj, List<plyBlock> _savedBlocks) {
            // Saves obj's public fields via SerializeField and returns a Custom FieldData pointing
            // at a new customDataNfo entry, or null when the type has no public fields or none
            // could be saved.
            FieldInfo[] fields = plyCommon.plyReflectionUtil.GetPublicFields(t);
            if (fields.Length == 0) return null; // no fields
            var cn = new List<FieldData>();
            // Local counter, separate from the instance field used by SerializeBlockData.
            int fieldsAdded = 0;
            for (int i = 0; i < fields.Length; i++) {
                object fieldValue = fields[i].GetValue(obj);
                FieldData fd = SerializeField(fields[i], fieldValue, _savedBlocks); if (fd != null) { cn.Add(fd); fieldsAdded++; }
            }
            if (fieldsAdded == 0) return null; // no fdatas to serialize

            // As with arrays, the children are appended only after all fields are saved, so nested
            // custom objects written meanwhile do not split this object's slice.
            int fieldIdx = this.customData.Count;
            this.customData.AddRange(cn);
            int nfoIdx = this.customDataNfo.Count;
            // The assembly-qualified name lets Type.GetType find the type on load.
            this.customDataNfo.Add(new CustomDataNfo() { typeName = t.AssemblyQualifiedName, idx = fieldIdx, size = fieldsAdded });

            var fdata = new FieldData();
            fdata.name = name;
            fdata.type = FieldDataType.Custom;
            fdata.data = plyConversionUtil.GetBytes(nfoIdx); // we store the index of the custom data info in the index of the field data 
            return fdata;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private FieldData SerializeTypeData(Type type, string name, object value, List<plyBlock> _savedBlocks) {
            // Returns null for any type not handled here, which callers treat as the cue to try
            // custom data. The order of checks matters: GameObject is tested before the general
            // UnityEngine.Object case, so GameObjects go to their own table.
            var fdata = new FieldData(); fdata.name = name; fdata.type = FieldDataType.Unknown;
            if (typeof(plyBlock).IsAssignableFrom(type)) {
                fdata.type = FieldDataType.plyBlock;
                // A block reference is saved as its global block index; null, or a block outside
                // every event's list, gives -1 and loads as null.
                int bIdx = object.ReferenceEquals(value, null) ? -1 : _savedBlocks.IndexOf((plyBlock)value);
                fdata.data = plyConversionUtil.GetBytes(bIdx);
                return fdata;
            } else if (type.IsEnum) {
                fdata.type = FieldDataType.Enum;
                // Stored as an Int32 whatever the enum's underlying type. On load DeserializeField
                // turns it back into the enum.
                int enumVal = Convert.ToInt32(value);
                fdata.data = plyConversionUtil.GetBytes(enumVal);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(bool))) {
                fdata.type = FieldDataType.Bool;
                // The unboxing casts need value to be exactly the tested type, which holds because
                // type and value come from the same field or array element type.
                fdata.data = plyConversionUtil.GetBytes((bool)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(char))) {
                fdata.type = FieldDataType.Char;
                fdata.data = plyConversionUtil.GetBytes((char)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(int))) {
                fdata.type = FieldDataType.Int;
                fdata.data = plyConversionUtil.GetBytes((int)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(float))) {
                fdata.type = FieldDataType.Float;
                fdata.data = plyConversionUtil.GetBytes((float)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(string))) {
                fdata.type = FieldDataType.String;
                fdata.data = plyConversionUtil.GetBytes((string)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(Rect))) {
                fdata.type = FieldDataType.Rect;
                fdata.data = plyConversionUtil.GetBytes((Rect)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(Vector2))) {
                fdata.type = FieldDataType.Vector2;
                fdata.data = plyConversionUtil.GetBytes((Vector2)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(Vector3))) {
                fdata.type = FieldDataType.Vector3;
                fdata.data = plyConversionUtil.GetBytes((Vector3)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(Color))) {
                fdata.type = FieldDataType.Color;
                fdata.data = plyConversionUtil.GetBytes((Color)value);
                return fdata;
            } else if (object.ReferenceEquals(type, typeof(GameObject))) {
                fdata.type = FieldDataType.GameObject;
                int goIdx = -1;
                if (value != null) {
                    var go = (GameObject)value;
                    // Looks the object up first so repeated references reuse one table slot. After
                    // Add the index equals the old count, e.g. with 2 objects already stored the
                    // new one gets index 2.
                    goIdx = this.gameObjects.IndexOf(go);
                    if (goIdx == -1) {
                        this.gameObjects.Add(go);
                        goIdx = this.gameObjects.IndexOf(go);
                    }
                }
                fdata.data = plyConversionUtil.GetBytes(goIdx);
                return fdata;
            } else if (typeof(UnityEngine.Object).IsAssignableFrom(type)) {
                fdata.type = FieldDataType.UnityObject;
                int uoIdx = -1;
                if (value != null) {
                    var go = (UnityEngine.Object)value;
                    uoIdx = this.unityObjects.IndexOf(go);
                    if (uoIdx == -1) {
                        this.unityObjects.Add(go);
                        uoIdx = this.unityObjects.IndexOf(go);
                    }
                }
                fdata.data = plyConversionUtil.GetBytes(uoIdx);
                return fdata;
            }
            return null;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// DESERIALIZATION ////////////////////////////////////////////////////////////////////////////////////////////////// 
        public List<plyEvent> Deserialize(plyState owningState, plyBlox owningBlox, bool runtime) {
            // Rebuilds events and blocks in three passes: create events, create blocks, then fill
            // fields and links. Unknown types leave null placeholders so every saved index keeps
            // pointing at the right slot; event placeholders are dropped at the end. Blocks whose
            // event was a placeholder are still created but are not added to any returned event.
            var blocks = new List<plyBlock>();
            // First we load up all the events and save them to an array so we can assign blocks
            var events = new List<plyEvent>(this.eventTypes.Count);
            for (int i = 0; i < this.eventTypes.Count; i++) {
                // Types resolve through the static cache, so repeated loads of the same type skip
                // the search.
                var t = this.GetEventType(this.eventTypes[i]);
                if (t != null) {
                    // Needs a parameterless constructor; without one CreateInstance throws.
                    var ev = (plyEvent)Activator.CreateInstance(t); // create event
                    ev.name = this.eventNames[i]; // assign name
                    ev.uniqueIdent = this.eventIdents[i]; // assign uid
                    // A shorter eventActive list leaves the event's default active value.
                    if (this.eventActive.Count > i) ev.active = this.eventActive[i];
                    events.Add(ev);
                } else {
                    // A null placeholder keeps every later event at its saved index, which the
                    // block data refers to. It is removed once the blocks are linked.
                    events.Add(null);
                    Debug.LogError("The Event Type could not be found: " + this.eventTypes[i]);
                }
            }
            // Next we load up all the blocks and save them to an array so we can link them up
            for (int b = 0; b < this.blockTypes.Count; b++) {
                var blockType = this.GetBlockType(this.blockTypes[b]);
                if (blockType != null) {
                    var block = (plyBlock)Activator.CreateInstance(blockType); // create block
                    // A shorter blockActive list leaves the block's default active value.
                    if (this.blockActive.Count > b) block.active = this.blockActive[b];
                    blocks.Add(block);
                    // if it is the entry point for an event then assign it so
                    for (int ev = 0; ev < this.eventFirstBlock.Count; ev++) if (this.eventFirstBlock[ev] == b && events[ev] != null) { events[ev].firstBlock = block; break; }
                } else {
                    // Placeholder keeps block indices aligned; links and references to it load as
                    // null.
                    blocks.Add(null);
                    Debug.LogError("The Block Type could not be found: " + this.blockTypes[b] + ". It was used in Blox on: " + (owningBlox == null ? null : owningBlox.gameObject));
                }
            }
            // Finally, we use the link up and block data to set all the block variables/field
            for (int i = 0; i < blocks.Count; i++) {
                if (blocks[i] != null) { // deserialize the block data if the block was not null (null blocks can occur when a block type does not exist)
                    var b = blocks[i];
                    // blockLinks, blockDataIdx and blockDataCnt are read by the same index as
                    // blockTypes, so they must be at least as long.
                    var blockLink = this.blockLinks[i];
                    // deserialize blockData feilds
                    if (this.blockDataCnt[i] > 0) {
                        // Fields are set before links. A plyBlock field is resolved from the
                        // blocks list, which already holds every created block, so references to
                        // later blocks work.
                        this.DeserializeBlock(b, this.blockDataIdx[i], this.blockDataCnt[i], blocks, owningState, owningBlox);
                    }
                    // link blocks up
                    b.prev = (blockLink.prevIdx < 0 ? null : blocks[blockLink.prevIdx]);
                    b.next = (blockLink.nextIdx < 0 ? null : blocks[blockLink.nextIdx]);
                    b.owner = (blockLink.ownerIdx < 0 ? null : blocks[blockLink.ownerIdx]);
                    b.child = (blockLink.childIdx < 0 ? null : blocks[blockLink.childIdx]);
                    // owningBlox and owningState are assigned only when a Blox is given; with null
                    // they are left unassigned and Created is never called.
                    if (owningBlox != null) {
                        b.owningBlox = owningBlox;
                        b.owningState = owningState;
                    }
                    // link blocks/parent
                    b.owningEvent = (blockLink.eventIdx < 0 ? null : events[blockLink.eventIdx]);
                    // Blocks are appended in global index order, which matches their saved order
                    // within each event because Serialize numbered each event's blocks
                    // contiguously.
                    if (b.owningEvent != null) b.owningEvent.blocks.Add(b);
                    // call oncreate
                    // Blocks of a skipped event are left out of the run, so Created is not called.
                    if (owningBlox != null && b.owningEvent != null) {
                        // Created runs during this pass, so blocks later in the list have not yet
                        // had their fields or links set when it is called.
                        if (runtime && b.active) b.Created();
                    }
                }
            }
            // Placeholders are removed only now, after every eventIdx lookup has used the saved
            // positions.
            events.RemoveAll(e => e == null);
            // trim event blocks array to improve memory usage a tiny amount - we cant trim the arrays for blocks, fields, arrays, or all their arrays because we need the extra space on the fly at runtime
            for (int i = 0; i < events.Count; i++) events[i].blocks.TrimExcess();
            events.TrimExcess();
            return events;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// DESERIALIZATION HELPER FUNCTIONS ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private void DeserializeBlock(plyBlock b, int dataIdx, int dataCnt, List<plyBlock> _loadedBlocks, plyState owningState, plyBlox owningBlox) {
            // Applies the blockData slice from dataIdx for dataCnt entries to b by matching saved
            // names to b's public field names; saved names with no matching field are ignored, so
            // removed fields drop out without an error.
            FieldInfo[] bfields = plyCommon.plyReflectionUtil.GetPublicFields(b.GetType());
            if (bfields.Length == 0) return;
            for (int i = dataIdx; i < dataIdx + dataCnt; i++) {
                var dataField = this.blockData[i];
                // SerializeTypeData returns null instead of an Unknown entry, so one found here is
                // logged and skipped.
                if (dataField.type == FieldDataType.Unknown) { Debug.LogError("Block field type was Unknown. This should not happen."); continue; }
                for (int j = 0; j < bfields.Length; j++) {
                    if (bfields[j].Name.Equals(dataField.name)) {
                        try {
                            object fieldVal = this.DeserializeField(bfields[j], dataField, _loadedBlocks);
                            // A changed field type shows up as ArgumentException or
                            // InvalidCastException, for instance from SetValue or from building an
                            // array for a field that is no longer an array, and is logged; other
                            // exceptions propagate to Deserialize.
                            bfields[j].SetValue(b, fieldVal);
                        } catch (Exception e) when (e is ArgumentException || e is InvalidCastException) {
                            Debug.LogError("The type of Field: ["+dataField.name+"] in Block: ["+b.GetType().ToString()+"] and State: [" + (owningState == null ? null : owningState.name) + "] of Blox on [" + (owningBlox == null ? null : owningBlox.gameObject.name) + "] has changed. Please check and update the block.");
                        }
                    }
                }
            }
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private object DeserializeField(System.Reflection.FieldInfo field, plyBloxData.FieldData fd, List<plyBlock> _loadedBlocks) {
            // Anything that is not an array, including custom objects, goes through
            // DeserializeTypeData. A saved enum comes back as the field's own enum type.
            if (fd.type == FieldDataType.Array) return this.DeserializeArray(field.FieldType.GetElementType(), fd, _loadedBlocks);
            else if (fd.type == FieldDataType.Enum && field.FieldType.IsEnum) return Enum.ToObject(field.FieldType, this.DeserializeTypeData(fd, _loadedBlocks));
            else return this.DeserializeTypeData(fd, _loadedBlocks);
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private Array DeserializeArray(Type t, plyBloxData.FieldData fd, List<plyBlock> _loadedBlocks) {
            // Rebuilds an array of element type t from the ArrayNfo slice named by fd, placing
            // elements by position. A negative index, which SerializeArray does not write, yields
            // null.
            Array array = null;
            int arrIdx = plyCommon.plyConversionUtil.ToInt(fd.data);
            if (arrIdx >= 0) {
                plyBloxData.ArrayNfo nfo = this.arrayDataNfo[arrIdx];
                array = Array.CreateInstance(t, nfo.size);
                int arrpos = 0;
                for (int a = nfo.idx; a < nfo.idx + nfo.size; a++, arrpos++) {
                    object objVal = this.DeserializeTypeData(this.arrayData[a], _loadedBlocks);
                    // Enum elements come back from DeserializeTypeData as Int32, so they are
                    // converted here so the stored value has the element's enum type.
                    if (t.IsEnum && objVal != null) objVal = Enum.ToObject(t, objVal);
                    array.SetValue(objVal, arrpos);
                }
            }
            return array;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 
        private object DeserializeCustomData(byte[] idxData, List<plyBlock> _loadedBlocks) {
            // Rebuilds a custom object from the CustomDataNfo entry named by idxData. Returns null
            // when the index is negative, the type cannot be resolved, or it has no public fields.
            // Fields are matched by name, so saved entries for renamed fields are skipped.
            int nfoIdx = plyCommon.plyConversionUtil.ToInt(idxData);
            if (nfoIdx < 0) return null;
            var nfo = this.customDataNfo[nfoIdx];
            Type t = Type.GetType(nfo.typeName);
            if (t == null) return null;
            // Requires a parameterless constructor; otherwise CreateInstance throws, which
            // DeserializeTypeData catches and logs before returning null.
            var custom = Activator.CreateInstance(t);
            FieldInfo[] fields = plyCommon.plyReflectionUtil.GetPublicFields(t); if (fields.Length == 0) return null;
            for (int i = nfo.idx; i < nfo.idx + nfo.size; i++) {
                for (int j = 0; j < fields.Length; j++) {
                    if (fields[j].Name.Equals(this.customData[i].name)) {
                        // Goes through DeserializeField so nested arrays, enums and custom objects
                        // inside this object are restored too.
                        object fieldVal = this.DeserializeField(fields[j], this.customData[i], _loadedBlocks);
                        // For a struct, the boxed instance created above is what SetValue fills
                        // and what is returned, so the assigned values are kept.
                        fields[j].SetValue(custom, fieldVal);
                    }
                }
            }
            return custom;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// 	
        private object DeserializeTypeData(plyBloxData.FieldData fd, List<plyBlock> _loadedBlocks) {
            // Decodes a single FieldData. The plyBlock, GameObject and UnityObject cases index
            // into the loaded block list or object tables; -1 returns null, and a block
            // placeholder also yields null. Array and Unknown fall through to null, and any
            // exception is logged with null returned.
            try {
                switch (fd.type) {
                    case FieldDataType.Custom: return this.DeserializeCustomData(fd.data, _loadedBlocks);
                    // Returns the raw Int32; DeserializeField and DeserializeArray turn it into
                    // the enum type.
                    case FieldDataType.Enum: return plyCommon.plyConversionUtil.ToInt(fd.data);
                    case FieldDataType.Bool: return plyCommon.plyConversionUtil.ToBool(fd.data);
                    case FieldDataType.Char: return plyCommon.plyConversionUtil.ToChar(fd.data);
                    case FieldDataType.Int: return plyCommon.plyConversionUtil.ToInt(fd.data);
                    case FieldDataType.Float: return plyCommon.plyConversionUtil.ToFloat(fd.data);
                    case FieldDataType.String: return plyCommon.plyConversionUtil.ToString(fd.data);
                    case FieldDataType.Rect: return plyCommon.plyConversionUtil.ToRect(fd.data);
                    case FieldDataType.Vector2: return plyCommon.plyConversionUtil.ToVector2(fd.data);
                    case FieldDataType.Vector3: return plyCommon.plyConversionUtil.ToVector3(fd.data);
                    case FieldDataType.Color: return plyCommon.plyConversionUtil.ToColor(fd.data);
                    case FieldDataType.plyBlock: {
                        int bIdx = plyCommon.plyConversionUtil.ToInt(fd.data);
                        if (bIdx >= 0) return _loadedBlocks[bIdx];
                        break;
                    }
                    case FieldDataType.GameObject: {
                        int goIdx = plyCommon.plyConversionUtil.ToInt(fd.data);
                        if (goIdx >= 0) return this.gameObjects[goIdx];
                        break;
                    }
                    case FieldDataType.UnityObject: {
                        int obIdx = plyCommon.plyConversionUtil.ToInt(fd.data);
                        if (obIdx >= 0) return this.unityObjects[obIdx];
                        break;
                    }
                }
            } catch (Exception e) {
                Debug.LogError(e.ToString());
            }
            return null;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////// CLEANUP/ETC ////////////////////////////////////////////////////////////////////////////////////////////////// 
        /// <summary>
        /// Resets all the data within this data structure (reinstates default settings for each internal array/list).
        /// </summary>
        public void Cleanup() {
            // Only the saved lists are reset; the static type caches are left as they are.
            this.eventTypes = new List<string>(0);
            this.eventNames = new List<string>(0);
            this.eventIdents = new List<string>(0);
            this.eventFirstBlock = new List<int>(0);
            this.blockTypes = new List<string>(0);
            this.blockLinks = new List<BlockLinks>(0);
            this.blockDataIdx = new List<int>(0);
            this.blockDataCnt = new List<int>(0);
            this.blockData = new List<FieldData>(0);
            this.gameObjects = new List<GameObject>(0);
            this.unityObjects = new List<UnityEngine.Object>(0);
            this.arrayData = new List<FieldData>(0);
            this.arrayDataNfo = new List<ArrayNfo>(0);
            this.customData = new List<FieldData>(0);
            this.customDataNfo = new List<CustomDataNfo>(0);
            this.eventActive = new List<bool>(0);
            this.blockActive = new List<bool>(0);
        }
        /// <summary>
        /// Returns a list of all the used type strings (both events and blocks).
        /// </summary>
        public List<String> GetUsedTypes() {
            // Collects distinct, non-empty type strings, events first and then blocks, each in
            // order of first appearance. Contains makes this quadratic in the number of entries.
            List<String> s = new List<String>();
            for (int i = 0; i < this.eventTypes.Count; i++) if (!String.IsNullOrEmpty(this.eventTypes[i]) && !s.Contains(this.eventTypes[i])) s.Add(this.eventTypes[i]);
            for (int i = 0; i < this.blockTypes.Count; i++) if (!String.IsNullOrEmpty(this.blockTypes[i]) && !s.Contains(this.blockTypes[i])) s.Add(this.blockTypes[i]);
            return s;
        }
        /// <summary>
        /// Resolves a saved event type string, consulting and filling the static event cache. A
        /// failed lookup returns null and is not cached.
        /// </summary>
        private Type GetEventType(string st) {
            Type t = null;
            if (eventTypeCache.TryGetValue(st, out t)) return t;
            t = plyCommon.plyReflectionUtil.FindType(st);
            if (object.ReferenceEquals(t, null)) return null;
            eventTypeCache.Add(st, t);
            return t;
        }
        /// <summary>
        /// Same as GetEventType but with a separate cache for block types, so event and block
        /// strings are cached independently.
        /// </summary>
        private Type GetBlockType(string st) {
            Type t = null;
            if (blockTypeCache.TryGetValue(st, out t)) return t;
            t = plyReflectionUtil.FindType(st);
            if (object.ReferenceEquals(t, null)) return null;
            blockTypeCache.Add(st, t);
            return t;
        }
    }
}
