using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
using Zentevik.EvvaVex.Public.Interfaces.Log.Service;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
   /// <summary>
   /// <para>Performance logging of application, component, service, process and system actions.</para>
   /// 
   /// <para>Each action is written as a Begin, End or Event record to the log service, marked with
   /// <tt>$&gt;</tt>, <tt>$&lt;</tt> or <tt>$=</tt>. End records carry the elapsed time in milliseconds.</para>
   /// 
   /// <para>Applications and Components can also get their PerfLog interface via PerfLog.Application.ContextLogger and Component.ContextLogger.</para>
   /// 
   /// <para>When the <tt>PerfLog.Statistics</tt> wall setting is <c>true</c>, the records are also kept in memory and shown in the cockpit.</para>
   /// </summary>
   public static class PerfLog
   {
      #region Private Fields

      /// <summary> Begin of a scenario/action </summary>
      private const string bexBeginMarker = "$>";

      /// <summary> End of a scenario/action </summary>
      private const string bexEndMarker = "$<";

      /// <summary> post an 'event'. </summary>
      private const string bexEventMarker = "$=";

      /// <summary>Milliseconds with thousands separators, as in 1,041</summary>
      private const string  milliSecFormat="#,##0";

      /// <summary> Current process instance start time in UTC</summary>
      private static readonly DateTime processStart;

      /// <summary> Time stamps/variables/constants etc. </summary>
      private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

      /// <summary> Sortable date time format including microseconds.</summary>
      private static readonly string dateTimeFormat;

      /// <summary> Active storage and flush </summary>
      private static readonly bool statistics;
      /// <summary>
      /// Holds each detail event whose one-time hint has been traced. It grows by one per distinct
      /// event and is never cleared.
      /// </summary>
      private static readonly GenericSet<BaseLogEvent> usedEvents = new GenericSet<BaseLogEvent>( 127 );
      /// <summary>
      /// Filled only when statistics are on, and grows until the cockpit Reset clears it. All
      /// access goes through lock(typeof(PerfLog)).
      /// </summary>
      private static readonly List<Record> records = new List<Record>( 211 );

      #endregion Private Fields

      #region Classes

      /// <summary> 
      /// Application Performance Logger.
      /// </summary>
      public static class Application
      {
         #region Static Methods

         /// <summary>
         /// The application ContextLogger instance. It can be used for all Application life cycle actions.
         /// </summary>
         public static ContextLogger ContextLogger
         {
            get
            {
               return logger;
            }
         }

         /// <summary>
         /// The overall performance log event for application. Use for overruling logging level.
         /// </summary>
         public static BaseLogEvent Performance
         {
            get
            {
               return LogEvent.applicationPerformance;
            }
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="applicationEvent">detailed logging event for a specific action.</param>
         /// <param name="applicationId">Typical application name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public static Stopwatch ActionBegin( BaseLogEvent applicationEvent, string applicationId, PredefinedAction action, string subject, 
                                              bool forceTimer )
         {
            if( IsOn( Performance, applicationEvent ) )
               return PerfLog.ActionBegin( Performance, applicationId, ( string )action, subject );

            // A forced timer means no Begin record was written. If logging turns on before the
            // matching ActionEnd, an End record is still written with no Begin before it.
            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="applicationEvent">detailed logging event for a specific action.</param>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="applicationId">Typical application name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         public static void ActionEnd( BaseLogEvent applicationEvent, Stopwatch start, string applicationId, PredefinedAction action, string subject )
         {
            // A null stopwatch means ActionBegin logged nothing and no timer was forced, so there
            // is nothing to end.
            if( start != null && IsOn( Performance, applicationEvent ) )
               PerfLog.ActionEnd( Performance, start, applicationId, ( string )action, subject );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="applicationEvent">Event selector to make event based logging calls on or off.</param>
         /// <param name="applicationId">Name of application, e.g. <code>Workstation</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of application.</param>
         public static void Event( BaseLogEvent applicationEvent, string applicationId, string eventName )
         {
            if( IsOn( Performance, applicationEvent ) )
               PerfLog.Event( Performance, applicationId, eventName );
         }

         #endregion Static Methods
         
         #region Classes

         /// <summary>
         /// List of predefined actions for application.
         /// </summary>
         public static class Action
         {
            #region Public Fields

            /// <summary></summary>
            public static readonly PredefinedAction Create = logger.Action.Create;

            /// <summary></summary>
            public static readonly PredefinedAction Initialize = logger.Action.Initialize;

            /// <summary></summary>
            public static readonly PredefinedAction Activate = logger.Action.Activate;

            /// <summary></summary>
            public static readonly PredefinedAction Deactivate = logger.Action.Deactivate;

            /// <summary></summary>
            public static readonly PredefinedAction Shutdown = logger.Action.Shutdown;

            /// <summary></summary>
            public static readonly PredefinedAction ValidateTask = logger.Action.ValidateTask;

            /// <summary></summary>
            public static readonly PredefinedAction ExecuteTask = logger.Action.ExecuteTask;

            /// <summary></summary>
            public static readonly PredefinedAction Suspend = logger.Action.Suspend;

            /// <summary></summary>
            public static readonly PredefinedAction Resume = logger.Action.Resume;

            /// <summary></summary>
            public static readonly PredefinedAction StopTask = logger.Action.StopTask;
            
            /// <summary></summary>
            public static readonly PredefinedAction BeginStopTask = logger.Action.BeginStopTask;
            
            /// <summary></summary>
            public static readonly PredefinedAction CommitStopTask = logger.Action.CommitStopTask;
            
            /// <summary></summary>
            public static readonly PredefinedAction RollbackStopTask = logger.Action.RollbackStopTask;

            #endregion Public Fields
         }

         #endregion Classes

         #region Fields

         /// <summary></summary>
         private static readonly ContextLogger logger = new ContextLogger( LogEvent.applicationPerformance, "Application" );

         #endregion Fields
      }

      /// <summary> 
      /// Component Performance Logger.
      /// </summary>
      public static class Component
      {
         #region Static Methods

         /// <summary>
         /// The component ContextLogger instance. It can be used for all Component life cycle actions.
         /// </summary>
         public static ContextLogger ContextLogger
         {
            get
            {
               return logger;
            }
         }

         /// <summary>
         /// The overall performance log event for component. Use for overruling logging level.
         /// </summary>
         public static BaseLogEvent Performance
         {
            get
            {
               return LogEvent.componentPerformance;
            }
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="componentEvent">detailed logging event for a specific action.</param>
         /// <param name="componentId">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public static Stopwatch ActionBegin( BaseLogEvent componentEvent, string componentId, PredefinedAction action, string subject, bool forceTimer )
         {
            if( IsOn( Performance, componentEvent ) )
               return PerfLog.ActionBegin( Performance, componentId, ( string )action, subject );

            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="componentEvent">detailed logging event for a specific action.</param>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="componentId">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         public static void ActionEnd( BaseLogEvent componentEvent, Stopwatch start, string componentId, PredefinedAction action, string subject )
         {
            if( start != null && IsOn( Performance, componentEvent ) )
               PerfLog.ActionEnd( Performance, start, componentId, ( string )action, subject );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="componentEvent">Event selector to make event based logging calls on or off.</param>
         /// <param name="componentId">Name of application or component with is attached to the 'Actor' column, e.g. <code>licenseManager</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of component.</param>
         public static void Event( BaseLogEvent componentEvent, string componentId, string eventName )
         {
            if( IsOn( Performance, componentEvent ) )
               PerfLog.Event( Performance, componentId, eventName );
         }

         #endregion Static Methods

         #region Classes

         /// <summary>
         /// List of predefined actions for component.
         /// </summary>
         public static class Action
         {
            #region Public Fields

            /// <summary></summary>
            public static readonly PredefinedAction Create = logger.Action.Create;

            /// <summary></summary>
            public static readonly PredefinedAction Initialize = logger.Action.Initialize;

            /// <summary></summary>
            public static readonly PredefinedAction Activate = logger.Action.Activate;

            /// <summary></summary>
            public static readonly PredefinedAction Deactivate = logger.Action.Deactivate;

            /// <summary></summary>
            public static readonly PredefinedAction Shutdown = logger.Action.Shutdown;

            /// <summary></summary>
            public static readonly PredefinedAction Init = new PredefinedAction( "Init" );

            /// <summary></summary>
            public static readonly PredefinedAction Connect = new PredefinedAction( "Connect" );

            #endregion Public Fields
         }

         #endregion Classes

         #region Fields

         /// <summary></summary>
         private static readonly ContextLogger logger = new ContextLogger( LogEvent.componentPerformance, "Component" );

         #endregion Fields
      }

      /// <summary>
      /// ContextLogger to be used by a specific component.
      /// </summary>
      public sealed class ContextLogger
      {
         #region Constructors

         /// <summary></summary>
         /// <param name="logEvent"></param>
         /// <param name="baseName"></param>
         internal ContextLogger( BaseLogEvent logEvent, string baseName )
         {
            this.logEvent = logEvent;
            // The action names are built once per ContextLogger and shared by the static Action
            // classes that copy them.
            this.actions = new ContextLogger.PredefinedActions( baseName );
         }

         #endregion Constructors

         #region Public Properties

         /// <summary>
         /// Overall performance log event for Application or for Component.
         /// </summary>
         /// <returns></returns>
         public BaseLogEvent Performance
         {
            get
            {
               return logEvent;
            }
         }

         /// <summary>
         /// Convenience feeded access to predefined actions.
         /// </summary>
         /// <returns></returns>
         public PredefinedActions Action
         {
            get
            {
               return actions;
            }
         }

         #endregion Public Properties
       
         #region Public Methods

         /// <summary>
         /// Observes event and conditionally writes ActionBegin record.
         /// </summary>
         /// <param name="componentEvent">Event selector to make event based logging calls on or off.</param>
         /// <param name="componentId">Name of application or component with is attached to the 'Actor' column, e.g. <code>licenseManager</code>.</param>
         /// <param name="action">Action concisely describing object of measurement time record. E.g. the name of a method or the codified life cycle state.</param>
         /// <param name="subject">More detail on 'action', the parameters used or return values etc</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public Stopwatch ActionBegin( BaseLogEvent componentEvent, string componentId, PredefinedAction action, string subject, bool forceTimer )
         {
            // Uses this logger's own overall event, so the same component event can behave
            // differently under different ContextLoggers.
            if( IsOn( Performance, componentEvent ) )
               return PerfLog.ActionBegin( Performance, componentId, ( string )action, subject );

            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// Observes event and conditionally writes ActionEnd record.
         /// </summary>
         /// <param name="componentEvent">detailed logging event for a specific action.</param>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="componentId">Name of application or component with is attached to the 'Actor' column, e.g. <code>licenseManager</code>.</param>
         /// <param name="action">Action concisely describing object of measurement time record. E.g. the name of a method or the codified life cycle state.</param>
         /// <param name="subject">More detail on 'action', the parameters used or return values etc</param>
         public void ActionEnd( BaseLogEvent componentEvent, Stopwatch start, string componentId, PredefinedAction action, string subject )
         {
            // PerfLog.ActionEnd stops the stopwatch, so this IsRunning check skips a second
            // ActionEnd with the same stopwatch. The static Application, Component, Service,
            // Process and System wrappers make no such check, and would log the End again with the
            // same elapsed value.
            if( start != null && start.IsRunning && IsOn( Performance, componentEvent ) )
               PerfLog.ActionEnd( Performance, start, componentId, ( string )action, subject );
         }

         /// <summary>
         /// Observes event and conditionally writes Event record.
         /// </summary>
         /// <param name="componentEvent">Event selector to make event based logging calls on or off.</param>
         /// <param name="componentId">Name of application or component with is attached to the 'Actor' column, e.g. <code>licenseManager</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of component.</param>
         public void Event( BaseLogEvent componentEvent, string componentId, string eventName )
         {
            if( IsOn( Performance, componentEvent ) )
               PerfLog.Event( Performance, componentId, eventName );
         }

         #endregion Public Methods

         #region Classes

         /// <summary>
         /// Holds access to predefined actions for related component.
         /// </summary>
         public sealed class PredefinedActions
         {
            #region Constructors

            /// <summary>
            /// 
            /// </summary>
            /// <param name="baseName"></param>
            internal PredefinedActions( string baseName )
            {
               // Names are the verb followed by the base name: "Create" + "Application" gives
               // "CreateApplication". Process.Action.Create therefore yields "CreateProcess".
               this.create = new PredefinedAction( "Create" + baseName );
               this.initialize = new PredefinedAction( "Initialize" + baseName );
               this.activate = new PredefinedAction( "Activate" + baseName );
               this.deactivate = new PredefinedAction( "Deactivate" + baseName );
               this.shutdown = new PredefinedAction( "Shutdown" + baseName );
               this.validateTask = new PredefinedAction( "ValidateTask" + baseName );
               this.executeTask = new PredefinedAction( "ExecuteTask" + baseName );
               this.suspend = new PredefinedAction( "Suspend" + baseName );
               this.resume = new PredefinedAction( "Resume" + baseName );
               this.stopTask = new PredefinedAction( "StopTask" + baseName );
               this.beginStopTask = new PredefinedAction( "BeginStopTask" + baseName );
               this.commitStopTask = new PredefinedAction( "CommitStopTask" + baseName );
               this.rollbackStopTask = new PredefinedAction( "RollbackStopTask" + baseName );
            }

            #endregion Constructors
            
            #region Public Properties

            public PredefinedAction Create
            {
               get
               {
                  return create;
               }
            }

            public PredefinedAction Initialize
            {
               get
               {
                  return initialize;
               }
            }

            public PredefinedAction Activate
            {
               get
               {
                  return activate;
               }
            }

            public PredefinedAction Deactivate
            {
               get
               {
                  return deactivate;
               }
            }
            
            public PredefinedAction Shutdown
            {
               get
               {
                  return shutdown;
               }
            }
            
            public PredefinedAction ValidateTask
            {
               get
               {
                  return validateTask;
               }
            }
            
            public PredefinedAction ExecuteTask
            {
               get
               {
                  return executeTask;
               }
            }
            
            public PredefinedAction Suspend
            {
               get
               {
                  return suspend;
               }
            }

            public PredefinedAction Resume
            {
               get
               {
                  return resume;
               }
            }
            
            public PredefinedAction StopTask
            {
               get
               {
                  return stopTask;
               }
            }

            public PredefinedAction BeginStopTask
            {
               get
               {
                  return beginStopTask;
               }
            }
            
            public PredefinedAction CommitStopTask
            {
               get
               {
                  return commitStopTask;
               }
            }

            public PredefinedAction RollbackStopTask
            {
               get
               {
                  return rollbackStopTask;
               }
            }

            #endregion Public Properties

            #region Fields

            private readonly PredefinedAction create;
            private readonly PredefinedAction initialize;
            private readonly PredefinedAction activate;
            private readonly PredefinedAction deactivate;
            private readonly PredefinedAction shutdown;
            private readonly PredefinedAction validateTask;
            private readonly PredefinedAction executeTask;
            private readonly PredefinedAction suspend;
            private readonly PredefinedAction resume;
            private readonly PredefinedAction stopTask;
            private readonly PredefinedAction beginStopTask;
            private readonly PredefinedAction commitStopTask;
            private readonly PredefinedAction rollbackStopTask;

            #endregion Fields
         }
   
         #endregion Classes

         #region Fields

         /// <summary></summary>
         private readonly BaseLogEvent logEvent;
         
         /// <summary></summary>
         private readonly PredefinedActions actions;

         #endregion Fields
      }

      /// <summary>
      /// Conveniently allow to pass in action and have beginning and ending context attached in a generic way,
      /// avoiding too much many literals in usage code.
      /// </summary>
      /// <example>
      /// Use as follows:
      /// <code>
      /// <![CDATA[
      /// static class ConvenientActionSample 
      /// 	{
      /// 	public static class MyAction
      /// 		{
      /// 		public static readonly PredefinedAction NewConnection = new PredefinedAction( "NewConnection" );
      /// 		public static readonly PredefinedAction CloseConnection = new PredefinedAction( "CloseConnection" );
      /// 		}
      /// 	}
      /// ]]>
      /// </code>
      /// </example>
      public sealed class PredefinedAction
      {
         #region Constructors

         public PredefinedAction( string name )
         {
            this.name = name;
         }

         #endregion Constructors

         #region Static Methods

         /// <summary>
         /// Every "(string)action" cast in this file goes through this operator. A null
         /// PredefinedAction throws NullReferenceException here rather than logging an empty
         /// action.
         /// </summary>
         public static implicit operator string( PredefinedAction a )
         {
            return a.name;
         }

         #endregion Static Methods

         #region Public Methods

         public override string ToString()
         {
            return name;
         }

         #endregion Public Methods
     
         #region Fields

         private readonly string name;

         #endregion Fields
      }
      
      /// <summary>
      /// Provides event log writing facility for the cockpit.
      /// </summary>
      private sealed class CockpitInfoProvider : ICockpitInfoProvider
      {
         #region Public Properties

         public string ShortName
         {
            get
            {
               return "PerfLog";
            }
         }

         public string LongName
         {
            get
            {
               return "Performance Log statistics";
            }
         }

         #endregion Public Properties
      
         #region Public Methods
      
         public string Info( bool details )
         {
            // The details flag is ignored, matching HasDetails being false.
            return statistics
                   ? CockpitInfo()
                   : "To enable PerfLog Cockpit use:\nPerfLog = (Wall) {\n    Statistics = (boolean) true\n}";
         }

         public bool HasDetails
         {
            get
            {
               return false;
            }
         }

         public bool CanReset
         {
            get
            {
               return true;
            }
         }

         public void Reset()
         {
            // The same lock as the Statistics* methods, so that no record is added between
            // clearing the list and restarting the ids.
            lock( typeof( PerfLog ) )
            {
               Record.Reset();
               records.Clear();
            }
         }

         #endregion Public Methods
      }
      
      /// <summary>
      /// In memory record of configured LogEvent based lifecycle event.
      /// </summary>
      private abstract class Record : IComparable, IComparable<Record>
      {
         #region Protected Constructors

         /// <summary></summary>
         /// <param name="logEvent"></param>
         /// <param name="stamp"></param>
         /// <param name="actor"></param>
         protected Record( BaseLogEvent logEvent, DateTime stamp, string actor )
         {
            // The id is only incremented inside constructors run under lock(typeof(PerfLog)) in
            // the Statistics* methods. Reset takes the same lock, so ids stay unique and restart
            // at 1 after a reset.
            this.id = idGenerator = idGenerator + 1;
            this.logEventName = logEvent.Name;

            // Only the last dotted segment of the event name is shown: "A.B.scenario" becomes
            // "scenario". A name that starts with '.' has pos 0 and is kept whole.
            int pos = logEventName.LastIndexOf( '.' );
            if( pos > 0 )
               logEventName = logEventName.Substring( pos + 1 );

            // Pads to 18 characters to keep the cockpit columns aligned. "scenario" (8 chars) gets
            // 10 spaces. Longer names are neither padded nor cut.
            int nSpaces = 18 - logEventName.Length;
            if( nSpaces > 0 )
               logEventName += new String( ' ', nSpaces );

            this.stamp = stamp;
            this.actor = actor;
         }

         #endregion Protected Constructors
         
         #region Static Methods

         internal static void Reset()
         {
            idGenerator = 0;
         }

         #endregion Static Methods
      
         #region Public Methods

         internal abstract void AppendDisplay( StringBuilder sb );

         public int CompareTo( object obj )
         {
            // A null or non-Record argument returns 1, so this record sorts after it.
            Record other = obj as Record;

            if( other == null )
               return 1;

            return CompareTo( other );
         }

         public int CompareTo( Record other )
         {
            if( ReferenceEquals( this, other ) )
               return 0;

            // Records are ordered by stamp. Records with equal stamps keep creation order through
            // the id, which is always positive and increasing.
            int res = stamp.CompareTo( other.stamp );
            if( res == 0 )
               res = id - other.id;

            return res;
         }

         #endregion Public Methods

         #region Protected Methods

         protected static void AppendSeperator( StringBuilder sb )
         {
            sb.Append( "; " );
         }

         protected static void Append( StringBuilder sb, string val )
         {
            // Null or empty values write nothing, but the callers still add the separators, so an
            // empty column keeps its place.
            if( !string.IsNullOrEmpty( val ) )
               sb.Append( val );
         }

         #endregion Protected Methods

         #region Fields

         protected readonly int id;
         
         protected readonly string logEventName;
         
         protected readonly DateTime stamp;
         
         protected readonly string actor;

         private static int idGenerator;

         #endregion Fields
      }

      private class RecordEvent : Record
      {
         #region Public Constructors

         /// <summary></summary>
         /// <param name="logEvent"></param>
         /// <param name="stamp"></param>
         /// <param name="actor"></param>
         /// <param name="eventName"></param>
         internal RecordEvent( BaseLogEvent logEvent, DateTime stamp, string actor, string eventName ): base( logEvent, stamp, actor )
         {
            this.eventName = eventName;
         }

         #endregion Public Constructors

         internal override void AppendDisplay( StringBuilder sb )
         {
            Append( sb, id.ToString( "000" ) );
            AppendSeperator( sb );
            Append( sb, stamp.ToString( dateTimeFormat ) );
            AppendSeperator( sb );
            Append( sb, logEventName );
            AppendSeperator( sb );
            Append( sb, "Event" );
            AppendSeperator( sb );
            Append( sb, actor );
            AppendSeperator( sb );
            Append( sb, eventName );
            sb.AppendLine();
         }

         #region Fields

         private readonly string eventName;

         #endregion Fields
      }

      private class RecordBegin : Record
      {
         #region Public Constructors

         /// <summary></summary>
         /// <param name="logEvent"></param>
         /// <param name="stamp"></param>
         /// <param name="actor"></param>
         /// <param name="action"></param>
         /// <param name="subject"></param>
         internal RecordBegin( BaseLogEvent logEvent, DateTime stamp, string actor, string action, string subject ): base( logEvent, stamp, actor )
         {
            this.action = action;
            this.subject = subject;
         }

         #endregion Public Constructors

         internal override void AppendDisplay( StringBuilder sb )
         {
            Append( sb, id.ToString( "000" ) );
            AppendSeperator( sb );
            Append( sb, stamp.ToString( dateTimeFormat ) );
            AppendSeperator( sb );
            Append( sb, logEventName );
            AppendSeperator( sb );
            Append( sb, "Begin" );
            AppendSeperator( sb );
            Append( sb, actor );
            AppendSeperator( sb );
            Append( sb, action );
            AppendSeperator( sb );
            Append( sb, subject );
            sb.AppendLine();
         }

         #region Fields

         private readonly string action;
         
         private readonly string subject;

         #endregion Fields
      }
      
      private class RecordEnd : Record
      {
         #region Public Constructors

         /// <summary></summary>
         /// <param name="logEvent"></param>
         /// <param name="stamp"></param>
         /// <param name="elapsed"></param>
         /// <param name="actor"></param>
         /// <param name="action"></param>
         /// <param name="subject"></param>
         internal RecordEnd( BaseLogEvent logEvent, DateTime stamp, long elapsed, string actor,
                             string action, string subject ): base( logEvent, stamp, actor )
         {
            this.elapsed = elapsed;
            this.action = action;
            this.subject = subject;
         }

         internal override void AppendDisplay( StringBuilder sb )
         {
            Append( sb, id.ToString( "000" ) );
            AppendSeperator( sb );
            Append( sb, stamp.ToString( dateTimeFormat ) );
            AppendSeperator( sb );
            Append( sb, logEventName );
            AppendSeperator( sb );
            Append( sb, "End  " );
            AppendSeperator( sb );
            Append( sb, actor );
            AppendSeperator( sb );
            Append( sb, action );
            AppendSeperator( sb );
            Append( sb, subject );

            // -1 means no measured duration (ScenarioEnd passes it). In that case the elapsed
            // column and its separator are left out.
            if( elapsed != -1 )
            {
               AppendSeperator( sb );
               Append( sb, elapsed.ToString( milliSecFormat ) );
            }
            
            sb.AppendLine();
         }

         #endregion Public Constructors

         #region Fields

         private readonly long elapsed;
         private readonly string action;
         private readonly string subject;

         #endregion Fields
      }

      public static class Process
      {
         #region Static Methods

         /// <summary>
         /// The process ContextLogger instance. It can be used for all Process life cycle actions.
         /// </summary>
         public static ContextLogger ContextLogger
         {
            get
            {
               return logger;
            }
         }

         /// <summary>
         /// The overall performance log event for process. Use for overruling logging level.
         /// </summary>
         public static BaseLogEvent Performance
         {
            get
            {
               return LogEvent.processPerformance;
            }
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public static Stopwatch ActionBegin( string actor, PredefinedAction action, string subject, bool forceTimer )
         {
            // Process and System take no detail event; only their overall performance event
            // decides.
            if( Performance.IsOn )
               return PerfLog.ActionBegin( Performance, actor, ( string )action, subject );

            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="actor">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         public static void ActionEnd( Stopwatch start, string actor, PredefinedAction action, string subject )
         {
            if( start != null && Performance.IsOn )
               PerfLog.ActionEnd( Performance, start, actor, ( string )action, subject );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Name of application or component with is attached to the 'Actor' column, e.g. <code>processName</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of component.</param>
         public static void Event( string actor, PredefinedAction eventName )
         {
            if( Performance.IsOn )
               PerfLog.Event( Performance, actor, ( string )eventName );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Name of application or component with is attached to the 'Actor' column, e.g. <code>processName</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of component.</param>
         /// <param name="actualDateTime"></param>
         public static void Event( string actor, PredefinedAction eventName, DateTime actualDateTime )
         {
            // Logs a retrospective event with the given time in place of the current time.
            if( Performance.IsOn )
               PerfLog.Event( Performance, actor, ( string )eventName, actualDateTime );
         }

         #endregion Static Methods

         #region Classes

         /// <summary>
         /// List of predefined actions for process.
         /// </summary>
         public static class Action
         {
            #region Public Fields

            /// <summary></summary>
            public static readonly PredefinedAction Create = logger.Action.Create;

            /// <summary></summary>
            public static readonly PredefinedAction Register = new PredefinedAction( "RegisterProcess" );

            /// <summary></summary>
            public static readonly PredefinedAction Initialize = new PredefinedAction( "InitializeProcess" );

            /// <summary></summary>
            public static readonly PredefinedAction Activate = logger.Action.Activate;

            /// <summary></summary>
            public static readonly PredefinedAction Deactivate = logger.Action.Deactivate;

            /// <summary></summary>
            public static readonly PredefinedAction Shutdown = logger.Action.Shutdown;

            /// <summary></summary>
            public static readonly PredefinedAction Stop = new PredefinedAction( "StopProcess" );

            #endregion Public Fields
         }

         #endregion Classes

         #region Fields

         /// <summary></summary>
         private static readonly ContextLogger logger = new ContextLogger( LogEvent.processPerformance, "Process" );

         #endregion Fields
      }

      public static class Service
      {
         #region Static Methods

         /// <summary>
         /// The service ContextLogger instance. It can be used for all Service life cycle actions.
         /// </summary>
         public static ContextLogger ContextLogger
         {
            get
            {
               return logger;
            }
         }

         /// <summary>
         /// The overall performance log event for Service. Use for overruling logging level.
         /// </summary>
         public static BaseLogEvent Performance
         {
            get
            {
               return LogEvent.servicePerformance;
            }
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="serviceEvent">detailed logging event for a specific action.</param>
         /// <param name="serviceId">Typical application name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public static Stopwatch ActionBegin( BaseLogEvent serviceEvent, string serviceId, PredefinedAction action, string subject, 
                                              bool forceTimer )
         {
            if( IsOn( Performance, serviceEvent ) )
               return PerfLog.ActionBegin( Performance, serviceId, ( string )action, subject );

            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="serviceEvent">detailed logging event for a specific action.</param>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="serviceId">Typical application name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         public static void ActionEnd( BaseLogEvent serviceEvent, Stopwatch start, string serviceId, PredefinedAction action, string subject )
         {
            if( start != null && IsOn( Performance, serviceEvent ) )
               PerfLog.ActionEnd( Performance, start, serviceId, ( string )action, subject );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="serviceEvent">Event selector to make event based logging calls on or off.</param>
         /// <param name="serviceId">Name of application, e.g. <code>Workstation</code>.</param>
         /// <param name="eventName">Event name, to be prefixed by name of application.</param>
         public static void Event( BaseLogEvent serviceEvent, string serviceId, PredefinedAction eventName )
         {
            if( IsOn( Performance, serviceEvent ) )
               PerfLog.Event( Performance, serviceId, ( string )eventName );
         }

         #endregion Static Methods

         #region Classes

         /// <summary>
         /// List of predefined actions for service.
         /// </summary>
         public static class Action
         {
            #region Public Fields

            /// <summary></summary>
            public static readonly PredefinedAction Create = logger.Action.Create;

            /// <summary></summary>
            public static readonly PredefinedAction Initialize = logger.Action.Initialize;

            /// <summary></summary>
            public static readonly PredefinedAction Activate = logger.Action.Activate;

            /// <summary></summary>
            public static readonly PredefinedAction Deactivate = logger.Action.Deactivate;

            /// <summary></summary>
            public static readonly PredefinedAction Shutdown = logger.Action.Shutdown;

            /// <summary></summary>
            public static readonly PredefinedAction Access = new PredefinedAction( "AccessService" );

            /// <summary></summary>
            public static readonly PredefinedAction Start = new PredefinedAction( "StartService" );

            /// <summary></summary>
            public static readonly PredefinedAction Stop = new PredefinedAction( "StopService" );

            #endregion Public Fields
         }

         #endregion Classes

         #region Fields

         /// <summary></summary>
         private static readonly ContextLogger logger = new ContextLogger( LogEvent.servicePerformance, "Service" );

         #endregion Fields
      }

      /// <summary> 
      /// System Performance Logger.
      /// </summary>
      public static class System
      {
         #region Static Methods

         /// <summary>
         /// The overall performance log event for system. Use for overruling logging level.
         /// </summary>
         public static BaseLogEvent Performance
         {
            get
            {
               return LogEvent.systemPerformance;
            }
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         /// <param name="forceTimer">If <c>true</c> a StopWatch will be returned even in case 
         /// not event is logged.</param>
         /// <returns>Non <c>null</c> stopwatch instance if Event called and log was on.</returns>
         public static Stopwatch ActionBegin( string actor, PredefinedAction action, string subject, bool forceTimer )
         {
            if( Performance.IsOn )
               return PerfLog.ActionBegin( Performance, actor, ( string )action, subject );

            return forceTimer ? Stopwatch.StartNew() : null;
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="start">Stopwatch instance, provide as returned by matching ActionBegin call.</param>
         /// <param name="actor">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="subject">object of action/event.</param>
         public static void ActionEnd( Stopwatch start, string actor, PredefinedAction action, string subject )
         {
            if( start != null && Performance.IsOn )
               PerfLog.ActionEnd( Performance, start, actor, ( string )action, subject );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Name of application or component with is attached to the 'Actor' column, e.g. <code>licenseManager</code>.</param>
         /// <param name="action">Event name, to be prefixed by name of component.</param>
         public static void Event( string actor, PredefinedAction action )
         {
            if( Performance.IsOn )
               PerfLog.Event( Performance, actor, ( string )action );
         }

         /// <summary>
         /// See general description in other overloaded method.
         /// </summary>
         /// <param name="actor">Typical application name or component name. May not be <c>null</c>.</param>
         /// <param name="action">action/event etc</param>
         /// <param name="actualDateTime">want to log a retrospective event with a time stamp.</param>
         public static void Event( string actor, PredefinedAction action, DateTime actualDateTime )
         {
            // The given time is shown in both the trace and the statistics, converted to local
            // time where needed.
            if( Performance.IsOn )
               PerfLog.Event( Performance, actor, ( string )action, actualDateTime );
         }

         #endregion Static Methods

         #region Classes

         /// <summary>
         /// List of predefined actions for system.
         /// </summary>
         public static class Action
         {
            #region Public Fields

            /// <summary></summary>
            public static readonly PredefinedAction Start = new PredefinedAction( "StartSystem" );

            /// <summary></summary>
            public static readonly PredefinedAction Stop = new PredefinedAction( "StopSystem" );

            /// <summary></summary>
            public static readonly PredefinedAction Initialize = new PredefinedAction( "InitializeSystem" );
            
            /// <summary></summary>
            public static readonly PredefinedAction Activate = new PredefinedAction( "ActivateSystem" );

            /// <summary></summary>
            public static readonly PredefinedAction Shutdown = new PredefinedAction( "ShutdownSystem" );

            /// <summary></summary>
            public static readonly PredefinedAction LogonUser = new PredefinedAction( "LogonUser" );

            /// <summary></summary>
            public static readonly PredefinedAction LogoffUser = new PredefinedAction( "LogoffUser" );

            #endregion Public Fields
         }

         #endregion Classes
      }
      
      #endregion Classes
      
      #region Ctors

      static PerfLog()
      {
         // SortableDateTimePattern plus ".ffffff" gives ISO-like date and time with six fractional
         // digits (microseconds). This must be set before the process Create event below, which
         // formats with it.
         dateTimeFormat = ci.DateTimeFormat.SortableDateTimePattern + ".ffffff";

         // Read once during type initialisation. Because the field is readonly, changing the wall
         // setting later has no effect on this process.
         statistics = Wall.RootGetBoolean( "PerfLog", "Statistics", false );
         // Published even when statistics are off, so that the cockpit can show how to enable
         // them.
         PublishedCockpitInfoProviders.Publish( new CockpitInfoProvider() );

         // Process.StartTime is in local time. It is turned into UTC so that AddDateTime prints it
         // as a UTC/local pair.
         global::System.Diagnostics.Process process = global::System.Diagnostics.Process.GetCurrentProcess();
         processStart = process.StartTime;
         if( processStart.Kind == DateTimeKind.Local )
            processStart = processStart.ToUniversalTime();

         // The process Create event is logged retrospectively with the real start time, not the
         // time this type was first used. These calls depend on statistics and dateTimeFormat
         // having been assigned above.
         if( LogEvent.systemPerformance.IsOn || LogEvent.processPerformance.IsOn )
         {
            if( LogEvent.processPerformance.IsOn )
               Logging.PerfLog.Process.Event( SystemConstants.ProcessName, Logging.PerfLog.Process.Action.Create, processStart );

            // The system log gets the process action, so its action name is "CreateProcess", not a
            // system-specific one.
            if( LogEvent.systemPerformance.IsOn )
               Logging.PerfLog.System.Event( SystemConstants.ProcessName, Logging.PerfLog.Process.Action.Create, processStart );
         }
      }

      #endregion Ctors

      #region Public Properties

      /// <summary></summary>
      public static DateTime ProcessStartTime
      {
         get
         {
            return processStart;
         }
      }

      #endregion Public Properties

      #region Public Methods

      public static void ScenarioBegin( string scenarioName )
      {
         string message = "BeginScenario: " + scenarioName;
         string bexMessage = bexBeginMarker + " SCENARIO " + scenarioName;

         // Scenario begin/end goes to the trace writer without any IsOn check in this method,
         // unlike the action methods.
         LogWriterInt.Trace.Info( LogEvent.scenario.OriginatorId, LogEvent.scenario.EventId, EventType.Informative,
                                  bexMessage, null, message );

         if( statistics )
            StatisticsBegin( LogEvent.scenario, "System", "ScenarioBegin", scenarioName );

         // ProcMon output needs the event to be both on and explicitly set. Being on through
         // inheritance is not enough.
         if( LogEvent.performanceTraceToProcMon.IsOn && LogEvent.performanceTraceToProcMon.SetExplicitly )
            ProcMon.LogDebugOut( bexMessage );
      }

      public static void ScenarioEnd( string scenarioName )
      {
         string message = "EndScenario: " + scenarioName;
         string bexMessage = bexEndMarker + " SCENARIO " + scenarioName;

         LogWriterInt.Trace.Info( LogEvent.scenario.OriginatorId, LogEvent.scenario.EventId, EventType.Informative,
                                  bexMessage, null, message );

         // A scenario has no stopwatch, so -1 is recorded in place of an elapsed time.
         if( statistics )
            StatisticsEnd( LogEvent.scenario, "System", "ScenarioEnd", scenarioName, -1 );

         if( LogEvent.performanceTraceToProcMon.IsOn && LogEvent.performanceTraceToProcMon.SetExplicitly )
            ProcMon.LogDebugOut( bexMessage );
      }

      #endregion Public Methods

      #region Private Functions
      // PerfLog.Component methods call PerfLog.PerfLog methods, provide seperate private functions to avoid confusion by identical names
      private static bool IsOn( BaseLogEvent perfLogEvent, BaseLogEvent detailEvent )
      {
         if( detailEvent != null )
         {
            // A detail event that is on always wins. One that is set off explicitly vetoes the
            // overall event. One that was never set explicitly follows the overall event.
            bool on = detailEvent.IsOn || ( perfLogEvent.IsOn && !detailEvent.SetExplicitly );
            // log use of enabling detail, once
            if( on && !detailEvent.SetExplicitly )
            {
               // usedEvents is shared by all callers, so the check and the add must happen under
               // one lock. Without it, two threads could both miss the entry and write the hint
               // twice. Reset never clears this set.
               lock( usedEvents )
               {
                  if( !usedEvents.Contains( detailEvent ) )
                  {
                     LogWriterInt.Trace.Info( detailEvent.OriginatorId, detailEvent.EventId, EventType.Informative,
                                              string.Format( "LogEvent {0} can be used to disable next performance logging.", detailEvent.Name ) );
                     usedEvents.Add( detailEvent );
                  }
               }
            }
            return on;
         }

         // With no detail event, only the overall Application/Component/Service/ContextLogger
         // event decides.
         return perfLogEvent.IsOn;
      }

      private static Stopwatch ActionBegin( BaseLogEvent logEvent, string actor, string action, string subject )
      {
         // Two texts are built in parallel: a multi-line message for the log and a one-line bex
         // text with the marker for tools that scan these records.
         StringBuilder messageBuilder = new StringBuilder( 260 );
         StringBuilder bexMessage = new StringBuilder( 260 );
			
         messageBuilder.Append( "Begin" );
         messageBuilder.AppendLine();

         bexMessage.Append( bexBeginMarker );
         bexMessage.Append( " SCENARIO_ACTIVITY" );

         // The message always has Actor, Action and Subject lines, even when empty. The bex line
         // gets only the non-empty parts, so a field's position there is not fixed.
         messageBuilder.Append( "Actor: " );
         if( !string.IsNullOrEmpty( actor ) )
         {
            messageBuilder.Append( actor );
            bexMessage.Append( ' ' );
            bexMessage.Append( actor );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "Action: " );
         if( !string.IsNullOrEmpty( action ) )
         {
            messageBuilder.Append( action );
            bexMessage.Append( ' ' );
            bexMessage.Append( action );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "Subject: " );
         if( !string.IsNullOrEmpty( subject ) )
         {
            messageBuilder.Append( subject );
            bexMessage.Append( ' ' );
            bexMessage.Append( subject );
         }
         // Capturing the current thread's stack costs extra time, so it is done only when
         // performanceTraceWithStacks is on.
         string threadStacks = LogEvent.performanceTraceWithStacks.IsOn ? ExceptionHelper.GetStackTraceFromCurrentThread() : null;
         LogWriterInt.Trace.Info(
            logEvent.OriginatorId, logEvent.EventId, EventType.Informative,
            bexMessage.ToString(), threadStacks, messageBuilder.ToString() 
            );

         if( statistics )
            StatisticsBegin( logEvent, actor, action, subject );

         // Same rule as for scenarios: only an explicitly set performanceTraceToProcMon sends this
         // line to ProcMon.
         if( LogEvent.performanceTraceToProcMon.IsOn && LogEvent.performanceTraceToProcMon.SetExplicitly )
            ProcMon.LogDebugOut( bexMessage.ToString() );

         // The stopwatch starts only after the Begin record is traced, so the cost of writing
         // Begin is not part of the measured time.
         return Stopwatch.StartNew();
      }

      private static void ActionEnd( BaseLogEvent logEvent, Stopwatch start, string actor, string action, string subject )
      {
         // Stop first so that building and writing the End message is not counted in the elapsed
         // time. Stopping also marks the stopwatch as ended for ContextLogger.ActionEnd.
         start.Stop();
         long ms = start.ElapsedMilliseconds;

         StringBuilder messageBuilder = new StringBuilder( 260 );
         StringBuilder bexMessage = new StringBuilder( 260 );
			
         messageBuilder.Append( "End" );
         messageBuilder.AppendLine();

         bexMessage.Append( bexEndMarker );
         bexMessage.Append( " SCENARIO_ACTIVITY" );

         messageBuilder.Append( "Actor: " );
         if( !string.IsNullOrEmpty( actor ) )
         {
            messageBuilder.Append( actor );
            bexMessage.Append( ' ' );
            bexMessage.Append( actor );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "Action: " );
         if( !string.IsNullOrEmpty( action ) )
         {
            messageBuilder.Append( action );
            bexMessage.Append( ' ' );
            bexMessage.Append( action );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "Subject: " );
         if( !string.IsNullOrEmpty( subject ) )
         {
            messageBuilder.Append( subject );
            bexMessage.Append( ' ' );
            bexMessage.Append( subject );
         }

         // Ends the Subject line so that the Elapsed line starts on its own line.
         messageBuilder.AppendLine();

         messageBuilder.Append( "Elapsed: " );
         // Invariant culture with "#,##0" prints 1041 ms as "1,041", whatever the thread culture
         // is.
         string elapsedTimeString_ = ms.ToString( milliSecFormat, ci );
         messageBuilder.Append( elapsedTimeString_ );
         messageBuilder.AppendLine("ms");
         
         string threadStacks = LogEvent.performanceTraceWithStacks.IsOn ? ExceptionHelper.GetStackTraceFromCurrentThread() : null;

         LogWriterInt.Trace.Info(
            logEvent.OriginatorId, logEvent.EventId, EventType.Informative,
            bexMessage.ToString(),
            threadStacks, messageBuilder.ToString()
            );

         if( statistics )
            StatisticsEnd( logEvent, actor, action, subject, ms );

         // append elapsed time separately if written to procmon
         if( LogEvent.performanceTraceToProcMon.IsOn && LogEvent.performanceTraceToProcMon.SetExplicitly )
         {
            // Elapsed time is added to the bex text only after it has been traced. The trace line
            // therefore never carries it, and only the ProcMon line does.
            bexMessage.Append( " elapsed: " );
            bexMessage.Append( elapsedTimeString_ );
            bexMessage.Append( "ms" );
            ProcMon.LogDebugOut( bexMessage.ToString() );
         }
      }

      private static void Event( BaseLogEvent logEvent, string actor, string eventName )
      {
         // A live event is stamped in UTC, so AddDateTime takes the Utc branch.
         Event( logEvent, actor, eventName, TimeStamp.UtcNow );
      }

      private static void Event( BaseLogEvent logEvent, string actor, string eventName, DateTime actualDateTime )
      {
         StringBuilder messageBuilder = new StringBuilder( 260 );
         StringBuilder bexMessage = new StringBuilder( 260 );
			
         messageBuilder.Append( "Event" );
         messageBuilder.AppendLine();

         bexMessage.Append( bexEventMarker );
         bexMessage.Append( " SCENARIO_ACTIVITY" );

         messageBuilder.Append( "Actor: " );
         if( !string.IsNullOrEmpty( actor ) )
         {
            messageBuilder.Append( actor );
            bexMessage.Append( ' ' );
            bexMessage.Append( actor );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "Event: " );
         if( !string.IsNullOrEmpty( eventName ) )
         {
            messageBuilder.Append( eventName );
            bexMessage.Append( ' ' );
            bexMessage.Append( eventName );
         }
         messageBuilder.AppendLine();

         messageBuilder.Append( "EventOccurred: " );
         AddDateTime( messageBuilder, actualDateTime );
         bexMessage.Append( " @@" );
         // The bex line carries local time only, while the message line carries the UTC/local
         // pair. The converted local value is also what the statistics record receives.
         actualDateTime = actualDateTime.ToLocalTime();
         bexMessage.Append( actualDateTime.ToString( "yyyy-MM-dd HH:mm:ss.ffffff" ) );
         
         string threadStacks = LogEvent.performanceTraceWithStacks.IsOn ? ExceptionHelper.GetStackTraceFromCurrentThread() : null;

         LogWriterInt.Trace.Info(
            logEvent.OriginatorId, logEvent.EventId, EventType.Informative,
            bexMessage.ToString(),
            threadStacks, messageBuilder.ToString()
            );

         if( statistics )
            StatisticsEvent( logEvent, actor, eventName, actualDateTime );

         if( LogEvent.performanceTraceToProcMon.IsOn && LogEvent.performanceTraceToProcMon.SetExplicitly )
            ProcMon.LogDebugOut( bexMessage.ToString() );
      }

      public static void AddDateTime( StringBuilder sb, DateTime dateTime )
      {
         DateTime utcTime;
         DateTime localTime;

         // Any Kind other than Utc, including Unspecified, is taken as local time here.
         if( dateTime.Kind == DateTimeKind.Utc )
         {
            utcTime = dateTime;
            localTime = dateTime.ToLocalTime();
         }
         else
         {
            utcTime = dateTime.ToUniversalTime();
            localTime = dateTime;
         }

         // The layout is "<utc>/<local><offset>", where "zzz" adds the local offset such as
         // "+02:00". Formatting uses the invariant culture.
         sb.Append( utcTime.ToString( dateTimeFormat, ci ) );
         sb.Append( "/" );
         sb.Append( localTime.ToString( dateTimeFormat, ci ) );
         sb.Append( localTime.ToString( "zzz", ci ) );
      }

      private static void StatisticsBegin( BaseLogEvent logEvent, string actor, string action, string subject )
      {
         DateTime stamp = TimeStamp.Now;
         // The stamp is taken before the lock is acquired. Under contention, records can be
         // appended slightly out of stamp order until the next event insert sorts the list.
         lock( typeof( PerfLog ) )
            records.Add( new RecordBegin( logEvent, stamp, actor, action, subject ) );
      }

      private static void StatisticsEnd( BaseLogEvent logEvent, string actor, string action, string subject, long elapsed )
      {
         DateTime stamp = TimeStamp.Now;
         lock( typeof( PerfLog ) )
            records.Add( new RecordEnd( logEvent, stamp, elapsed, actor, action, subject ) );
      }

      private static void StatisticsEvent( BaseLogEvent logEvent, string actor, string eventName, DateTime actualDateTime )
      {
         // The stamp is kept in local time. For the Event path this value has already been
         // converted with ToLocalTime, which leaves a Local value unchanged.
         DateTime stamp = actualDateTime.ToLocalTime();
         lock( typeof( PerfLog ) )
         {
            records.Add( new RecordEvent( logEvent, stamp, actor, eventName ) );
            // Only event records are sorted on insert, because they may carry a retrospective time
            // stamp (the process start, for example). Sorting by stamp then id moves such an event
            // back to where it belongs. Begin/End records are appended as they come.
            records.Sort();
         }
      }

      private static string CockpitInfo()
      {
         StringBuilder sb;
         lock( typeof( PerfLog ) )
         {
            // Capacity is a guess of about 100 characters per displayed record. It is taken under
            // the lock so that the count matches the loop.
            sb = new StringBuilder( records.Count * 100 );
            for( int i = 0; i < records.Count; ++i )
            {
               Record record = records[i];
               record.AppendDisplay( sb );
            }
         }
         return sb.ToString();
      }

      #endregion
   }
}
