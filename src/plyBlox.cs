/*
 * Runs a state machine on a GameObject: each plyState supplies plyEvents, and the current state's
 * events are either handed to plyEventHandler components or sorted into lists by their uniqueIdent
 * and run from Unity callbacks. Awake builds the local variable table, deserializes every state
 * and enters the first one. Start, a coroutine, initialises the states, waits a frame and then
 * runs start events. Update runs enter-state events once per entry, then update events, then
 * queued delayed events. A shared stateChanged flag, set by RunEvent, stops any event loop once an
 * event has switched state. The class also keeps named object lists and a separator-based text
 * encoding of variables.
 */
using UnityEngine;

using System.Collections.Generic;
using plyBloxKit;
using System.Collections;
using System;

namespace plyBloxKit
{
  [AddComponentMenu("plyGame/plyBlox")]
  public class plyBlox : MonoBehaviour
  {
    /// <summary>
    /// An event queued by RunEvent(ev, afterTimeout). Update subtracts Time.deltaTime from timeout
    /// each frame and runs the event once timeout reaches zero or below.
    /// </summary>
    public class DelayedExecuteEvent
    {
      public plyEvent evnt;
      public float timeout;
    }

    public const int LOOP_MAX = 1000;

    /// <summary>
    /// The state at index 0 becomes the current state in Awake. SetCurrentState only accepts states
    /// that are in this list.
    /// </summary>
    [HideInInspector]
    public List<plyState> states = new List<plyState>(0);

    /// <summary>
    /// Awake copies these into localVars, keyed by name. Outside the editor the list is then set to
    /// null, so after Awake only localVars holds the variables.
    /// </summary>
    [HideInInspector]
    public List<plyVar> vars = new List<plyVar>(0);

    [HideInInspector]
    public int uniqueIdOnObject = -1;

    [HideInInspector]
    public GameObject plyBloxGlobalPrefab;

    /// <summary>
    /// This class only ever sets it to true: when a state has update, late update or fixed update
    /// events, or when a delayed event is queued.
    /// </summary>
    [HideInInspector]
    public bool NeedObjectActive = false;

    /// <summary>
    /// True only during Awake. The first SetCurrentState call therefore collects "On Start" events,
    /// and later state changes ignore them.
    /// </summary>
    bool firstRun = true;
    /// <summary>
    /// Set when a state is entered. Update clears it and runs the enter-state events once, on the
    /// next frame that passes the startDidRun check.
    /// </summary>
    bool enteredState = true;

    /// <summary>
    /// These lists are rebuilt by SetCurrentState from the events of the current state that have no
    /// handler type, grouped by uniqueIdent.
    /// </summary>
    List<plyEvent> startEvents = new List<plyEvent>(0);
    List<plyEvent> updateEvents = new List<plyEvent>(0);
    List<plyEvent> lateUpdateEvents = new List<plyEvent>(0);
    List<plyEvent> fixedUpdateEvents = new List<plyEvent>(0);
    List<plyEvent> enableEvents = new List<plyEvent>(0);
    List<plyEvent> disableEvents = new List<plyEvent>(0);
    List<plyEvent> destroyEvents = new List<plyEvent>(0);
    List<plyEvent> enterStateEvents = new List<plyEvent>(0);
    List<plyEvent> exitStateEvents = new List<plyEvent>(0);
    /// <summary>
    /// Handler components this blox has used. Each state change notifies and disables all of them,
    /// then re-enables the ones the new state needs. Entries are never removed.
    /// </summary>
    List<plyEventHandler> eventHandlers = new List<plyEventHandler>(0);

    plyBloxGlobal _global = null;

    plyState currState;

    /// <summary>
    /// RunEvent sets this when an event leaves a different current state. Every dispatch loop
    /// clears it first and stops when it turns true, because SetCurrentState has by then replaced
    /// the list being iterated.
    /// </summary>
    bool stateChanged;

    public plyState CurrentState
    {
      get
      {
        return currState;
      }
    }
    
    public plyBloxGlobal BloxGlobal
    {
      get
      {
        if (_global == null)
        {
          _global = plyBloxGlobal.GetInstance(plyBloxGlobalPrefab);
        }
        return _global;
      }
    }

    /// <summary>
    /// Local variables keyed by name. Awake fills it from vars, and SetLocalVarValue adds entries
    /// on demand.
    /// </summary>
    Dictionary<string, plyVar> localVars = new Dictionary<string, plyVar>(0);

    public Dictionary<string, plyVar> LocalVars
    {
      get
      {
        return localVars;
      }
    }

    /// <summary>
    /// Named lists of arbitrary objects, managed by CreateList, AddToList, GetList, GetFromList and
    /// ListLength.
    /// </summary>
    Dictionary<string, List<object>> list = new Dictionary<string, List<object>>(0);

    /// <summary>
    /// Created in Awake, so RunEvent(ev, afterTimeout) and StateHasActiveEvents need Awake to have
    /// run first.
    /// </summary>
    List<DelayedExecuteEvent> delayedExecuteEvents
    {
      get;
      set;
    }

    /// <summary>
    /// Update, LateUpdate and FixedUpdate do nothing until the Start coroutine has finished.
    /// </summary>
    bool startDidRun = false;

    /// <summary>
    /// Raised around every internal change to enabled so that OnEnable and OnDisable skip user
    /// events when the blox toggles itself.
    /// </summary>
    bool doNotRunEnDisableEvents = false;

    /// <summary>
    /// Replaces o's states and vars with per-item Copy() results and shares the global prefab
    /// reference. Runtime data such as localVars, the current state and the named lists is not
    /// carried over.
    /// </summary>
    public void CopyTo(plyBlox o)
    {
      o.plyBloxGlobalPrefab = this.plyBloxGlobalPrefab;
      o.states = new List<plyState>(0);
      o.vars = new List<plyVar>(0);

      for (int i = 0; i < this.states.Count; i++)
      {
        o.states.Add(states[i].Copy());
      }

      for (int i = 0; i < this.vars.Count; i++)
      {
        o.vars.Add(vars[i].Copy());
      }
    }

    /// <summary>
    /// The order of steps matters. Variables must exist before states deserialize, and states must
    /// be deserialized and created before SetCurrentState asks the first state for its events.
    /// </summary>
    protected void Awake()
    {
      startDidRun = false;
      firstRun = true;

      delayedExecuteEvents = new List<DelayedExecuteEvent>(0);
      
      localVars = new Dictionary<string, plyVar>(vars.Count);

      for (int i = 0; i < vars.Count; i++)
      {
        // Dictionary.Add throws on a repeated key, so each variable name in vars must be unique.
        localVars.Add(vars[i].name, vars[i]);
      }

      if (states.Count > 0)
      {
        for (int i = 0; i < states.Count; i++)
        {
          states[i].Deserialize(this, true);
          states[i].Created();
        }
        // Because firstRun is still true here, the first state's "On Start" events are collected
        // into startEvents.
        SetCurrentState(states[0]);
      }
      else
      {
        // With no states there is nothing to run. The component is disabled without firing disable
        // events.
        doNotRunEnDisableEvents = true;
        enabled = false;
        doNotRunEnDisableEvents = false;
      }

      if (!Application.isEditor)
      {
        vars = null;
      }
      firstRun = false;
    }

    /// <summary>
    /// Runs as a coroutine, so Initialise is called on every state during Start and the start
    /// events run one frame later.
    /// </summary>
    protected IEnumerator Start()
    {
      if (states.Count > 0)
      {
        for (int i = 0; i < states.Count; i++)
        {
          states[i].Initialise();
        }
      }
      // While waiting, Update returns early because startDidRun is still false.
      yield return null;

      stateChanged = false;
      for (int i = 0; i < startEvents.Count; i++)
      {
        RunEvent(startEvents[i]);
        if (stateChanged)
        {
          break;
        }
      }

      // If a start event switched state, SetCurrentState has already rebuilt the lists (without
      // start events, since firstRun is false) and recomputed enabled. Otherwise the start events
      // are dropped so they no longer count in StateHasActiveEvents, and the component stays
      // enabled only if other work remains.
      if (!stateChanged)
      {
        startEvents = new List<plyEvent>(0);
        doNotRunEnDisableEvents = true;
        enabled = StateHasActiveEvents();
        doNotRunEnDisableEvents = false;
        enteredState = true;
      }

      startDidRun = true;
    }

    protected void Update()
    {
      if (!startDidRun)
      {
        return;
      }
      // On the first active frame after a state is entered, the enter-state events run before any
      // update events.
      if (enteredState)
      {
        enteredState = false;
        stateChanged = false;
        OnEnterState();
        // The new state's SetCurrentState has set enteredState again, so the next Update runs that
        // state's enter events.
        if (stateChanged)
        {
          return;
        }

        // Clearing the enter events after they run stops them from keeping the component enabled.
        // SetCurrentState refills them on the next entry.
        enterStateEvents = new List<plyEvent>(0);
        doNotRunEnDisableEvents = true;
        enabled = StateHasActiveEvents();
        doNotRunEnDisableEvents = false;

        // When StateHasActiveEvents is false, nothing is left to run this frame or later until
        // something enables the component again.
        if (!enabled)
        {
          return;
        }
      }
      if (updateEvents.Count > 0)
      {
        stateChanged = false;
        for (int i = 0; i < updateEvents.Count; i++)
        {
          RunEvent(updateEvents[i]);
          if (stateChanged)
          {
            break;
          }
        }
      }

      // The loop walks backwards so that RemoveAt does not shift unvisited entries. Example:
      // timeout 0.5 with a steady deltaTime of 0.2 gives 0.3, then 0.1, then -0.1, so the event
      // runs on the third frame.
      if (delayedExecuteEvents.Count > 0)
      {
        for (int i = delayedExecuteEvents.Count - 1; i >= 0; i--)
        {
          delayedExecuteEvents[i].timeout -= Time.deltaTime;
          if (delayedExecuteEvents[i].timeout <= 0)
          {
            RunEvent(delayedExecuteEvents[i].evnt);
            delayedExecuteEvents.RemoveAt(i);
          }
        }

        // Once the queue is empty, the component is disabled unless the state still has other
        // events.
        if (delayedExecuteEvents.Count == 0)
        {
          enabled = StateHasActiveEvents();
        }
      }
    }

    protected void LateUpdate()
    {
      if (!startDidRun)
      {
        return;
      }
      if (lateUpdateEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < lateUpdateEvents.Count; i++)
      {
        RunEvent(lateUpdateEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    protected void FixedUpdate()
    {
      if (!startDidRun)
      {
        return;
      }
      if (fixedUpdateEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < fixedUpdateEvents.Count; i++)
      {
        RunEvent(fixedUpdateEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    /// <summary>
    /// This is not gated by startDidRun. Since Unity calls OnEnable right after Awake, the first
    /// state's enable events can run before Start.
    /// </summary>
    protected void OnEnable()
    {
      if (doNotRunEnDisableEvents)
      {
        return;
      }

      if (enableEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < enableEvents.Count; i++)
      {
        RunEvent(enableEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    protected void OnDisable()
    {
      if (doNotRunEnDisableEvents)
      {
        return;
      }

      if (disableEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < disableEvents.Count; i++)
      {
        RunEvent(disableEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    /// <summary>
    /// This is not gated by doNotRunEnDisableEvents or startDidRun, so destroy events of the
    /// current state always get a chance to run.
    /// </summary>
    protected void OnDestroy()
    {
      if (destroyEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < destroyEvents.Count; i++)
      {
        RunEvent(destroyEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    /// <summary>
    /// Called only from Update, one frame after a state is entered.
    /// </summary>
    void OnEnterState()
    {
      if (enterStateEvents.Count == 0)
      {
        return;
      }
      stateChanged = false;
      for (int i = 0; i < enterStateEvents.Count; i++)
      {
        RunEvent(enterStateEvents[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    /// <summary>
    /// SetCurrentState calls this before currState changes, so these are the outgoing state's exit
    /// events.
    /// </summary>
    void OnExitState()
    {
      if (exitStateEvents.Count == 0)
      {
        return;
      }
      // The list is emptied before the events run, so a state change made by one of them does not
      // run them again.
      List<plyEvent> exiting = exitStateEvents;
      exitStateEvents = new List<plyEvent>(0);
      stateChanged = false;
      for (int i = 0; i < exiting.Count; i++)
      {
        RunEvent(exiting[i]);
        if (stateChanged)
        {
          return;
        }
      }
    }

    /// <summary>
    /// Wraps SetCurrentState(string) and logs an error when no state has that name or the switch is
    /// refused.
    /// </summary>
    public void SetState(string stateName)
    {
      if (!SetCurrentState(stateName))
      {
        Debug.LogError("Failed to set the state named: " + stateName);
      }
    }

    /// <summary>
    /// Looks the event up by its name in the current state, not by uniqueIdent, and runs it right
    /// away.
    /// </summary>
    public void TriggerEvent(string eventName)
    {
      if (string.IsNullOrEmpty(eventName))
      {
        Debug.LogError("The Event name should not be null or empty.");
        return;
      }
      plyEvent evnt = GetEvent(eventName);
      if (evnt == null)
      {
        Debug.LogError("The Event [" + eventName + "] is not in the Blox: " + gameObject.name);
        return;
      }

      RunEvent(evnt);
    }

    /// <summary>
    /// Picks the first state whose name matches exactly, using a case-sensitive string Equals.
    /// Returns false if none matches.
    /// </summary>
    public bool SetCurrentState(string name)
    {
      for (int i = 0; i < states.Count; i++)
      {
        if (states[i].name.Equals(name))
        {
          return SetCurrentState(states[i]);
        }
      }
      return false;
    }

    /// <summary>
    /// Returns false for a state not in states. For a valid new state it runs exit events, rebuilds
    /// the event lists and handlers, and returns true.
    /// </summary>
    public bool SetCurrentState(plyState state)
    {
      if (!states.Contains(state))
      {
        return false;
      }

      // Re-selecting the current state returns true without running exit or enter events or
      // rebuilding anything.
      if (state == currState)
      {
        Debug.LogWarning("The Blox on [" + gameObject.name + "] is already in the State [" + state.name + "]. Events that trigger on the state change will not trigger.");
        return true;
      }

      OnExitState();

      currState = state;

      // Enabling handlers and recomputing enabled below must not fire user enable or disable
      // events. The flag is lowered again just before returning.
      doNotRunEnDisableEvents = true;
      for (int i = 0; i < eventHandlers.Count; i++)
      {
        if (eventHandlers[i] == null)
        {
          continue;
        }
        eventHandlers[i].StateChanged();
        eventHandlers[i].enabled = false;
      }

      // New list instances replace the old ones, and any loop still running over the old field
      // sees stateChanged and stops.
      startEvents = new List<plyEvent>(0);
      updateEvents = new List<plyEvent>(0);
      lateUpdateEvents = new List<plyEvent>(0);
      fixedUpdateEvents = new List<plyEvent>(0);
      enableEvents = new List<plyEvent>(0);
      disableEvents = new List<plyEvent>(0);
      destroyEvents = new List<plyEvent>(0);
      enterStateEvents = new List<plyEvent>(0);
      exitStateEvents = new List<plyEvent>(0);

      // Events are read from the state as a snapshot array, which GetEvent does as well.
      plyEvent[] events = currState.Events(this).ToArray();

      for (int i = 0; i < events.Length; i++)
      {
        // An event with a handler type is given to that handler component, which is added to the
        // GameObject if it is missing. Such an event never enters the local lists below.
        Type evHandlerType = events[i].HandlerType();
        if (evHandlerType != null)
        {
          plyEventHandler evHandler = gameObject.GetComponent(evHandlerType) as plyEventHandler;
          if (evHandler == null)
          {          
            evHandler = gameObject.AddComponent(evHandlerType) as plyEventHandler;
          }
          if (!eventHandlers.Contains(evHandler))
          {
            eventHandlers.Add(evHandler);
          }
          evHandler.enabled = true;
          evHandler.AddEvent(events[i]);
        }
        else
        {
          // An event whose uniqueIdent matches none of these strings is ignored. "On Start" is
          // only kept while firstRun is true.
          if (firstRun && events[i].uniqueIdent.Equals("On Start"))
          {
            startEvents.Add(events[i]);
          }
          else if (events[i].uniqueIdent.Equals("On Update"))
          {
            updateEvents.Add(events[i]);
            NeedObjectActive = true;
          }
          else if (events[i].uniqueIdent.Equals("On LateUpdate"))
          {
            lateUpdateEvents.Add(events[i]);
            NeedObjectActive = true;
          }
          else if (events[i].uniqueIdent.Equals("On FixedUpdate"))
          {
            fixedUpdateEvents.Add(events[i]);
            NeedObjectActive = true;
          }
          else if (events[i].uniqueIdent.Equals("On Enable"))
          {
            enableEvents.Add(events[i]);
          }
          else if (events[i].uniqueIdent.Equals("On Disable"))
          {
            disableEvents.Add(events[i]);
          }
          else if (events[i].uniqueIdent.Equals("On Destroy"))
          {
            destroyEvents.Add(events[i]);
          }
          else if (events[i].uniqueIdent.Equals("On State Enter"))
          {
            enterStateEvents.Add(events[i]);
          }
          else if (events[i].uniqueIdent.Equals("On State Exit"))
          {
            exitStateEvents.Add(events[i]);
          }
        }
      }

      // Computed before startEvents is trimmed. During Awake, pending start events keep the
      // component enabled until Start has run them.
      enabled = StateHasActiveEvents();

      startEvents.TrimExcess();
      updateEvents.TrimExcess();
      lateUpdateEvents.TrimExcess();
      fixedUpdateEvents.TrimExcess();
      enableEvents.TrimExcess();
      disableEvents.TrimExcess();
      destroyEvents.TrimExcess();
      enterStateEvents.TrimExcess();
      exitStateEvents.TrimExcess();

      // CheckEvents is called only after every handler has received all of its events for the new
      // state.
      for (int i = 0; i < eventHandlers.Count; i++)
      {
        if (eventHandlers[i] == null)
        {
          continue;
        }
        eventHandlers[i].CheckEvents();
      }

      enteredState = true;

      doNotRunEnDisableEvents = false;

      return true;
    }

    /// <summary>
    /// Does a linear search of the current state's events by name and returns the first match, or
    /// null when nothing matches.
    /// </summary>
    public plyEvent GetEvent(string name)
    {
      plyEvent[] evs = currState.Events(this).ToArray();
      for (int i = 0; i < evs.Length; i++)
      {
        if (evs[i].name.Equals(name))
        {
          return evs[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Returns false for an empty name or an unknown event. Otherwise it returns whether running
    /// the event changed the state.
    /// </summary>
    public bool RunEvent(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }
      plyEvent evnt = GetEvent(name);
      return RunEvent(evnt);
    }

    /// <summary>
    /// The result is true only when the event left a different current state. In that case
    /// stateChanged is also set so that dispatch loops stop.
    /// </summary>
    public bool RunEvent(plyEvent ev)
    {
      if (ev == null)
      {
        return false;
      }
      plyState checkState = currState;
      ev.Run();
      if (checkState != currState)
      {
        stateChanged = true;
        return true;
      }
      
      return false;
    }

    /// <summary>
    /// Inactive events, and events with no first block, are ignored. Otherwise the event is queued,
    /// and the GameObject and this component are switched on so that Update can count down. The
    /// enabled change here is not shielded, so enable events may run.
    /// </summary>
    public void RunEvent(plyEvent ev, float afterTimeout)
    {
      if (ev == null)
      {
        return;
      }
      if (!(ev.active))
      {
        return;
      }
      if (ev.firstBlock == null)
      {
        return;
      }
      delayedExecuteEvents.Add(new DelayedExecuteEvent() {evnt = ev, timeout = afterTimeout});
      NeedObjectActive = true;
      if (!(gameObject.activeSelf))
      {
        gameObject.SetActive(true);
      }
      enabled = true;
    }

    /// <summary>
    /// True while delayed events are pending or any local event list is non-empty. A state whose
    /// events all go to handlers yields false, leaving the handlers to do the work while this
    /// component sleeps.
    /// </summary>
    bool StateHasActiveEvents()
    {
      if (delayedExecuteEvents.Count > 0)
      {
        return true;
      }

      return startEvents.Count > 0 ||
             updateEvents.Count > 0 ||
             lateUpdateEvents.Count > 0 ||
             fixedUpdateEvents.Count > 0 ||
             enableEvents.Count > 0 ||
             disableEvents.Count > 0 ||
             destroyEvents.Count > 0 ||
             enterStateEvents.Count > 0 ||
             exitStateEvents.Count > 0;
    }

    /// <summary>
    /// Accepts a plyBlox, a GameObject or any Component and returns the plyBlox found on that
    /// object. Returns null for null, for other types, or when no plyBlox is present.
    /// </summary>
    public static plyBlox GetBloxFrom(object o)
    {
      plyBlox blox = null;
      if (o != null)
      {
        blox = o as plyBlox;
        if (blox == null)
        {
          GameObject go = o as GameObject;
          if (go != null)
          {
            blox = go.GetComponent<plyBlox>();
          }
          else
          {
            Component c = o as Component;
            if (c != null)
            {
              blox = c.gameObject.GetComponent<plyBlox>();
            }
          }
        }
      }
      return blox;
    }

    /// <summary>
    /// Returns the GameObject itself, or a Component's gameObject. Any other input gives null.
    /// </summary>
    public static GameObject GetGameObjectFrom(object o)
    {
      if (o != null)
      {
        GameObject go = o as GameObject;
        if (go != null)
        {
          return go;
        }
        Component c = o as Component;
        if (c != null)
        {
          return c.gameObject;
        }
      }
      return null;
    }

    /// <summary>
    /// Global variable calls pass through to BloxGlobal, which fetches the shared instance on first
    /// use and caches it in _global.
    /// </summary>
    public bool GlobalVariableDefined(string name)
    {
      return BloxGlobal.VariableDefined(name);
    }

    public plyVar GetGlobalVariable(string name)
    {
      return BloxGlobal.GetVariable(name);
    }

    public object GetGlobalVarValue(string name)
    {
      return BloxGlobal.GetVarValue(name);
    }

    public plyVar SetGlobalVarValue(string name, object val)
    {
      return BloxGlobal.SetVarValue(name, val);
    }
    
    public string EncodeGlobalVariables(bool includeNotPersistVariables)
    {
      return BloxGlobal.EncodeVariables(includeNotPersistVariables);
    }
    
    public void DecodeGlobalVariables(string data_s)
    {
      BloxGlobal.DecodeVariables(data_s);
    }

    /// <summary>
    /// An empty or null name is reported as undefined rather than throwing.
    /// </summary>
    public bool LocalVariableDefined(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }

      return localVars.ContainsKey(name);
    }
    
    public plyVar GetLocalVariable(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }

      plyVar local = null;
      if (localVars.TryGetValue(name, out local))
      {
        return local;
      }
      return null;
    }

    public object GetLocalVarValue(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }

      plyVar local = null;
      if (localVars.TryGetValue(name, out local))
      {
        return local.GetValue();
      }
      return null;
    }

    public plyVar SetLocalVarValue(string name, object val)
    {
      return SetLocalVarValue(name, val, false);
    }
    /// <summary>
    /// When the name is unknown, a new variable is created with the given persist flag. For an
    /// existing variable, persist is left unchanged and only the value is set.
    /// </summary>
    public plyVar SetLocalVarValue(string name, object val, bool persist)
    {
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }

      plyVar local = null;
      if (localVars.TryGetValue(name, out local))
      {
        local.SetValue(val);
        return local;
      }
      else
      {
        local = new plyVar();
        local.name = name;
        local.persist = persist;
        local.SetValue(val);
        localVars.Add(name, local);
        return local;
      }
    }

    /// <summary>
    /// Each entry is written as name, a record-separator character, a type code, another record
    /// separator, and the value, followed by a unit-separator character. Vector and colour parts
    /// are split by '|'. Example: an Int variable hp = 5 becomes "hp", RS, "1", RS, "5", US. A type
    /// outside this switch writes only the name, which the decoder later skips.
    /// </summary>
    public string EncodeLocalVariables(bool includeNotPersistVariables)
    {
      string s = "";
      // Entries are written in dictionary enumeration order. Numbers are formatted with the
      // current culture, matching the float.Parse calls used when decoding.
      foreach(plyVar v in LocalVars.Values)
      {
        if (v.persist || includeNotPersistVariables)
        {
          s += v.name + '\u001E';
          switch(v.type)
          {
          case VariableType.Bool:
            s += "0" + '\u001E' + (v.boolValue ? "1" : "0");
            break;
          case VariableType.Int:
            s += "1" + '\u001E' + (v.intValue);
            break;
          case VariableType.Float:
            s += "2" + '\u001E' + (v.floatValue);
            break;
          case VariableType.String:
            s += "3" + '\u001E' + (v.stringValue);
            break;
          case VariableType.Vector2:
            s += "4" + '\u001E' + (v.vect2Value.x) + '|' + (v.vect2Value.y);
            break;
          case VariableType.Vector3:
            s += "5" + '\u001E' + (v.vect3Value.x) + '|' + (v.vect3Value.y) + '|' + (v.vect3Value.z);
            break;
          case VariableType.Color:
            s += "6" + '\u001E' + (v.colorValue.r) + '|' + (v.colorValue.g) + '|' + (v.colorValue.b) + '|' + (v.colorValue.a);
            break;
          case VariableType.Rect:
            s += "7" + '\u001E' + (v.rectValue.x) + '|' + (v.rectValue.y) + '|' + (v.rectValue.width) + '|' + (v.rectValue.height);
            break;
          }
          s += '\u001F';
        }
      }
      return s;
    }
    
    /// <summary>
    /// Entries that do not split into exactly three parts are skipped, and so are unknown type
    /// codes. Malformed numbers make Parse throw. Unknown names are created through
    /// SetLocalVarValue with persist false.
    /// </summary>
    public void DecodeLocalVariables(string data_s)
    {
      if (string.IsNullOrEmpty(data_s))
      {
        return;
      }

      string[] variables = data_s.Split('\u001F');
      for (int c = 0; c < variables.Length; c++)
      {
        if (string.IsNullOrEmpty(variables[c]))
        {
          continue;
        }

        string[] s = variables[c].Split('\u001E');
        if (s.Length == 3)
        {
          string type = s[1];
          switch(type)
          {
          case "0":
            bool b = s[2] == "1";
            SetLocalVarValue(s[0], b);
            break;
          case "1":
            int i = int.Parse(s[2]);
            SetLocalVarValue(s[0], i);
            break;
          case "2":
            float f = float.Parse(s[2]);
            SetLocalVarValue(s[0], f);
            break;
          case "3":
            SetLocalVarValue(s[0], s[2]);
            break;
          case "4":
            string[] v2 = s[2].Split('|');
            Vector2 vect2 = new Vector2(float.Parse(v2[0]), float.Parse(v2[1]));
            SetLocalVarValue(s[0], vect2);
            break;
          case "5":
            string[] v3 = s[2].Split('|');
            Vector3 vect3 = new Vector3(float.Parse(v3[0]), float.Parse(v3[1]), float.Parse(v3[2]));
            SetLocalVarValue(s[0], vect3);
            break;
          case "6":
            string[] c4 = s[2].Split('|');
            Color color = new Color(float.Parse(c4[0]), float.Parse(c4[1]), float.Parse(c4[2]), float.Parse(c4[3]));
            SetLocalVarValue(s[0], color);
            break;
          case "7":
            string[] r4 = s[2].Split('|');
            Rect rect = new Rect(float.Parse(r4[0]), float.Parse(r4[1]), float.Parse(r4[2]), float.Parse(r4[3]));
            SetLocalVarValue(s[0], rect);
            break;
          default:
            break;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same format as EncodeLocalVariables, but reads from the given list instead of
    /// localVars.
    /// </summary>
    public static string EncodeVariables(List<plyVar> vars, bool includeNotPersistVariables)
    {
      string s = "";
      foreach(plyVar v in vars)
      {
        if (v.persist || includeNotPersistVariables)
        {
          s += v.name + '\u001E';
          switch(v.type)
          {
            case VariableType.Bool:
              s += "0" + '\u001E' + (v.boolValue ? "1" : "0");
              break;
            case VariableType.Int:
              s += "1" + '\u001E' + (v.intValue);
              break;
            case VariableType.Float:
              s += "2" + '\u001E' + (v.floatValue);
              break;
            case VariableType.String:
              s += "3" + '\u001E' + (v.stringValue);
              break;
            case VariableType.Vector2:
              s += "4" + '\u001E' + (v.vect2Value.x) + '|' + (v.vect2Value.y);
              break;
            case VariableType.Vector3:
              s += "5" + '\u001E' + (v.vect3Value.x) + '|' + (v.vect3Value.y) + '|' + (v.vect3Value.z);
              break;
            case VariableType.Color:
              s += "6" + '\u001E' + (v.colorValue.r) + '|' + (v.colorValue.g) + '|' + (v.colorValue.b) + '|' + (v.colorValue.a);
              break;
            case VariableType.Rect:
              s += "7" + '\u001E' + (v.rectValue.x) + '|' + (v.rectValue.y) + '|' + (v.rectValue.width) + '|' + (v.rectValue.height);
              break;
          }
          s += '\u001F';
        }
      }
      return s;
    }

    /// <summary>
    /// Unlike DecodeLocalVariables there is no null check, so data_s must not be null. Entries are
    /// merged by name through _SetVar into a new list that is returned.
    /// </summary>
    public static List<plyVar> DecodeVariables(string data_s)
    {
      List<plyVar> vars = new List<plyVar>();

      string[] variables = data_s.Split('\u001F');
      for (int c = 0; c < variables.Length; c++)
      {
        if (string.IsNullOrEmpty(variables[c]))
        {
          continue;
        }
        
        string[] s = variables[c].Split('\u001E');
        if (s.Length == 3)
        {
          string type = s[1];
          switch(type)
          {
            case "0":
              bool b = s[2] == "1";
              _SetVar(vars, s[0], b);
              break;
            case "1":
              int i = int.Parse(s[2]);
              _SetVar(vars, s[0], i);
              break;
            case "2":
              float f = float.Parse(s[2]);
              _SetVar(vars, s[0], f);
              break;
            case "3":
              _SetVar(vars, s[0], s[2]);
              break;
            case "4":
              string[] v2 = s[2].Split('|');
              Vector2 vect2 = new Vector2(float.Parse(v2[0]), float.Parse(v2[1]));
              _SetVar(vars, s[0], vect2);
              break;
            case "5":
              string[] v3 = s[2].Split('|');
              Vector3 vect3 = new Vector3(float.Parse(v3[0]), float.Parse(v3[1]), float.Parse(v3[2]));
              _SetVar(vars, s[0], vect3);
              break;
            case "6":
              string[] c4 = s[2].Split('|');
              Color color = new Color(float.Parse(c4[0]), float.Parse(c4[1]), float.Parse(c4[2]), float.Parse(c4[3]));
              _SetVar(vars, s[0], color);
              break;
            case "7":
              string[] r4 = s[2].Split('|');
              Rect rect = new Rect(float.Parse(r4[0]), float.Parse(r4[1]), float.Parse(r4[2]), float.Parse(r4[3]));
              _SetVar(vars, s[0], rect);
              break;
            default:
              break;
          }
        }
      }

      return vars;
    }
    
    /// <summary>
    /// Searches linearly for the first variable with that name and updates it. If none exists, a
    /// new variable is appended, with persist left at its default.
    /// </summary>
    private static void _SetVar(List<plyVar> vars, string name, object val)
    {
      for (int s = 0; s < vars.Count; s++)
      {
        if (vars[s].name.Equals(name))
        {
          vars[s].SetValue(val);
          return;
        }
      }
      plyVar v = new plyVar();
      v.name = name;
      v.SetValue(val);
      vars.Add(v);
    }

    /// <summary>
    /// Returns the existing list when the name is already used, so calling it twice gives the same
    /// instance.
    /// </summary>
    public List<object> CreateList(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        Debug.LogError("[CreateList] Name should not be empty value.");
        return null;
      }

      if (list.ContainsKey(name))
      {
        return list[name];
      }
      else
      {
        List<object> l = new List<object>();
        list.Add(name, l);
        return l;
      }
    }

    /// <summary>
    /// Unlike CreateList, this never creates a list. A missing name logs an error and returns null.
    /// </summary>
    public List<object> GetList(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        Debug.LogError("[GetList] Name should not be empty value.");
        return null;
      }

      if (list.ContainsKey(name))
      {
        return list[name];
      }
      else
      {
        Debug.LogError("[GetList] List does not exist: " + name);
        return null;
      }
    }

    /// <summary>
    /// Creates the list on first use, so adding needs no CreateList call beforehand. Only an empty
    /// name fails.
    /// </summary>
    public bool AddToList(string name, object value)
    {
      if (string.IsNullOrEmpty(name))
      {
        Debug.LogError("[AddToList] Name should not be empty value.");
        return false;
      }
      
      if (!list.ContainsKey(name))
      {
        List<object> l = new List<object>();
        list.Add(name, l);
        l.Add(value);
        return true;
      }

      list[name].Add(value);
      return true;
    }

    /// <summary>
    /// Valid indexes are 0 to Count - 1. Example: with 3 items, index 3 logs "0..2 but is: 3" and
    /// returns false with val null.
    /// </summary>
    public bool GetFromList(string name, int atIndex, out object val)
    {
      if (string.IsNullOrEmpty(name))
      {
        Debug.LogError("[GetFromList] Name should not be empty value.");
        val = null;
        return false;
      }

      if (list.ContainsKey(name))
      {
        if (atIndex < 0 || atIndex >= list[name].Count)
        {
          Debug.LogError("[GetFromList] Index is invalid, it must be 0.." + (list[name].Count - 1) + " but is: " + atIndex);
          val = null;
          return false;
        }
        val = list[name][atIndex];
        return true;
      }
      else
      {
        Debug.LogError("[GetFromList] List does not exist: " + name);
        val = null;
        return false;
      }
    }

    /// <summary>
    /// Returns -1 for an empty name or a missing list, so callers can tell an error apart from an
    /// existing empty list, which returns 0.
    /// </summary>
    public int ListLength(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        Debug.LogError("[ListLength] Name should not be empty value.");
        return -1;
      }

      if (list.ContainsKey(name))
      {
        return list[name].Count;
      }
      Debug.LogError("[ListLength] List does not exist: " + name);
      return -1;
    }
  }
}
