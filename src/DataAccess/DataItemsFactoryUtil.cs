namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Zentevik.EvvaVex.Public.Exceptions;
    using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
    using Zentevik.EvvaVex.Public.Interfaces.Log;
    using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.ProcessLauncher.PseudoFileName;
    using System.Text;
    using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
    using Zentevik.EvvaVex.Private.Base.Utilities.Config;
    using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
    using Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper;
    using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
    using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk;
    using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
    using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

    /// <summary>
    /// Utility methods for the one part data access factory
    /// </summary>
    /// <remarks>
    /// Exceptions of the public interfaces commonly used (no completeness warranted).
    /// Exception of "IIFactory.CreateDataObject", "IBulkDataMemory.Init" and others:
    ///     <exception cref="BrokerObjectCreationException">
    ///          Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
    ///     </exception>
    /// Exception of "IBulkDataMemory" and others:
    ///     <exception cref="NotImplementedException">
    ///          Thrown when not yet implemented.
    ///     </exception>
    /// Exception of "IInformationModelAdministration", "IModifyLeafContainer", "IDeployInformationModel" and "IPersistentDataObjectQuery":
    ///     <exception cref="FundamentalException">
    ///          Notification of errors concerning the configuration, programming 
    ///          or environment which are an inherent part of the implemented product and so beyond the responsibility
    ///          of the product itself; and the operation can not be completed.
    ///      </exception>
    ///     <exception cref="NotPresentException">Thrown if tag is not known in the information model or the tag is not present.</exception>
    /// Exceptions of "ITypeConverter":
    ///     <exception cref="InvalidOperationException">
    ///         Thrown when the argument types are incorrect.
    ///     </exception>
    ///     <exception cref="ArgumentOutOfRangeException">
    ///         Thrown when the argument value is not present (not contained in the information model).
    ///     </exception>
    ///     <exception cref="NotImplementedException">
    ///         Thrown when not yet implemented.
    ///     </exception>
    /// </remarks>
    public static class DataItemsFactoryUtil
    {
        /// <summary>
        /// Constant for the unknown tag and VR representation
        /// </summary>
        private const int unknown = -1;

        /// <summary>
        /// Message for unknown object type
        /// </summary>
        private const string objectTypeMessage = "The object type: ";

        /// <summary>
        /// Message for unknown attribute
        /// </summary>
        private const string tagMessage = "The attribute tag: ";

        /// <summary>
        /// Message for unknown attribute
        /// </summary>
        private const string unknownMessage = " is unknown in the repository.";

        /// <summary>
        /// Message for illegal PMS VR
        /// </summary>
        private const string illegalPmsVr = "Illegal pmsVR: ";

        /// <summary>
        /// Message for illegal DICOM VR
        /// </summary>
        private const string illegalDicomVr = "Illegal dicomVR: ";

        /// <summary>
        /// Data Factory Instances for in memory broker context 
        /// </summary>
        private static readonly Dictionary<Broker, IDataObjectCreate> dataObjectCreate = new Dictionary<Broker, IDataObjectCreate>(11);

        /// <summary>
        /// Data Attribute Factory Instances for in memory broker context 
        /// </summary>
        private static readonly Dictionary<Broker, IDataAttributeCreate> dataAttributeCreate = new Dictionary<Broker, IDataAttributeCreate>(11);

        /// <summary>
        /// DataItems Factory Instances for in memory broker implementation only
        /// </summary>
        private static IDataObjectFactory inMemoryFactory;

        //
        // Predefined brokers: DEFAULT (in memory), DICOM, DICOM_MEDIA, PMS_ACRNEMA_MOD (in memory with private implementation)
        //

        /// <summary>
        /// Broker context with implementation for in memory implementation (only for private implementations)
        /// </summary>
        private static Broker defaultContext;

        /// <summary>
        /// Broker context with implementation for DICOM
        /// </summary>
        private static Broker dicomContext;

        /// <summary>
        /// Broker context with implementation with backing DICOM media file
        /// </summary>
        private static Broker dicomMediaContext;

        /// <summary>
        /// Broker context with implementation with ACRNEMA mod in memory
        /// </summary>
        private static Broker pmsACRNEMAModContext;

        //
        // Predefined brokering keys for initializing attributes (without any broker context dependencies)
        //

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iStringBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt16BrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iUInt16BrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt32BrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iUInt32BrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt64BrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iSingleBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iDoubleBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iDataROIDBrokerKey;

        //
        // Predefined brokering keys for initializing attributes arrays (without any broker context dependencies)
        //

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iStringArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt16ArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iUInt16ArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt32ArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iUInt32ArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iInt64ArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iSingleArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iDoubleArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iByteArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iDataROIDArrayBrokerKey;

        /// <summary>
        /// Broker key for setting in the context file
        /// </summary>
        private static BrokerKey iBulkDataBrokerKey;

        //
        // Predefined brokering keys for initializing Dataobject 
        //

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iDataObjectArrayBrokerKey;

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iDataObjectBrokerKey;

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iPersistentDataObjectBrokerKey;

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iHierarchicalDataObjectBrokerKey;

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iHierarchicalDataObjectModifyBrokerKey;

        /// <summary>
        /// Key for setting in the context file
        /// </summary>
        private static BrokerKey iDataAttributeBrokerKey;


        /// <summary>
        /// Class initializer (static constructor)
        /// </summary>
        static DataItemsFactoryUtil()
        {
            // Runs once, on the first access to any member of this class. All broker contexts and
            // broker keys are resolved here, so every later call sees non-null fields unless a
            // setter has replaced a context.
            InitAllBrokers();
            // InMemoryFactory is created lazily
        }

        /// <summary>
        /// Gets the data factory for the broker context DEFAULT
        /// </summary>
        /// <value>The data factory for the DEFAULT broker context created by the broker.</value>
        public static IDataObjectFactory InMemoryFactory
        {
            get
            {
                // logging of instantiation happens in the broker
                if (inMemoryFactory == null)
                {
                    // note: an additional level of locking is required to invoke the broker in a serialized manner.
                    // when the broker is thread-safe this second lock can be removed.
                    lock (typeof(DataItemsFactoryUtil))
                    {
                        // again the lock may have been acquired by another thread.
                        if (inMemoryFactory == null)
                        {
                            // Created on the first read and then kept for the life of the process;
                            // there is no setter. The inner null check stops a second thread that
                            // waited on the lock from creating another instance.
                            inMemoryFactory = (IDataObjectFactory)(Broker.CreateInstanceFromCache("DataObjectFactory.InMemory", "DEFAULT"));
                        }
                    }
                }

                return inMemoryFactory;
            }
        }

        /// <summary>
        /// Gets or sets the default broker context 
        /// </summary>
        /// <value>
        /// The default broker context.
        /// </value>
        public static Broker DefaultContext
        {
            get
            {
                return defaultContext;
            }

            // Replacing a context does not clear the factory caches. They are keyed by broker
            // instance, so a new broker gets its own cache entries on first use, and the entries
            // for the old broker stay.
            set 
            {
                defaultContext = value;
            }

        }
        /// <summary>
        /// Gets or sets the broker context for DICOM
        /// </summary>
        /// <value>
        /// The DICOM context.
        /// </value>
        public static Broker DicomContext
        {
            get
            {
                return dicomContext;
            }

            set
            {
                dicomContext = value;
            }

        }


        /// <summary>
        /// Gets or sets the broker context for the DICOM media files.
        /// </summary>
        /// <value>
        /// The DICOM media context.
        /// </value>
        public static Broker DicomMediaContext
        {
            get
            {
                return dicomMediaContext;
            }

            set
            {
                dicomMediaContext = value;
            }

        }



        /// <summary>
        /// Gets or sets the broker context for the ACRNEMA Mod implementation.
        /// </summary>
        /// <value>
        /// The ACRNEMA Mod context.
        /// </value>
        public static Broker PmsACRNEMAModContext
        {
            get
            {
                return pmsACRNEMAModContext;
            }

            set
            {
                pmsACRNEMAModContext = value;
            }

        }


        /// <summary>
        /// Inits all brokers.
        /// </summary>
        private static void InitAllBrokers()
        {
            // for private implementations, take the fixed broker context 'DEFAULT'
            defaultContext = Broker.GetBroker("DEFAULT");

            dicomContext = Broker.GetBroker("DICOM");

            dicomMediaContext = Broker.GetBroker("DICOM_MEDIA");

            pmsACRNEMAModContext = Broker.GetBroker("PMS_ACRNEMA_MOD");

            // Each key is taken from the interface-name table, indexed by the PMS VR enum value,
            // so the keys do not depend on any broker context. They are used only when a context
            // provides no IDataAttributeCreate.
            iStringBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrString]);

            iInt16BrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrSS]);

            iUInt16BrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrUS]);

            iInt32BrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrSL]);

            iUInt32BrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrUL]);

            iInt64BrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrISQ]);

            iSingleBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrFL]);

            iDoubleBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrFD]);

            iDataROIDBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrAudit]);

            iStringArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrStringArray]);

            iInt16ArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrSSArray]);

            iUInt16ArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrUSArray]);

            iInt32ArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrSLArray]);

            iUInt32ArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrULArray]);

            iInt64ArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrISQArray]);

            iSingleArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrFLArray]);

            iDoubleArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrFDArray]);

            iByteArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrByteArray]);

            iDataROIDArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrAuditArray]);

            iBulkDataBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrPixelMatic]);

            iDataObjectArrayBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrDataObjectArray]);

            iDataObjectBrokerKey = BrokerKey.GetBrokerKey(PMSValueRepresentationStrings.pmsVRInterfaceStrings[(int)VRStringUtil.pmsVR.PmsVrDataObject]);

            iPersistentDataObjectBrokerKey = BrokerKey.GetBrokerKey(DataAccessAliases.IPersistentDataObjectAlias);

            iHierarchicalDataObjectBrokerKey = BrokerKey.GetBrokerKey(DataAccessAliases.IHierarchicalDataObjectAlias);

            iHierarchicalDataObjectModifyBrokerKey = BrokerKey.GetBrokerKey(DataAccessAliases.IHierarchicalDataObjectModifyAlias);

            iDataAttributeBrokerKey = BrokerKey.GetBrokerKey(DataAccessAliases.IDataAttributeAlias);

        }

        /// <summary>
        /// Helper method for copy constructors
        /// </summary>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="NotImplementedException">Thrown when not yet implemented.</exception>
        /// </remarks>
        public static T CopyHelper<T>(Type derived)
            where T : new()
        {
            try
            {
                // Uses the parameterless constructor when the exact type is asked for, and
                // Activator otherwise. The derived type must have a public parameterless
                // constructor and must be assignable to T.
                T obj = (derived == typeof(T)) ? new T() : (T)Activator.CreateInstance(derived);
                return obj;
            }
            catch (Exception e)
            {
                // Any failure, whether a missing constructor, a wrong type or an exception from
                // the constructor, is rethrown as FailException with the original as inner
                // exception.
                throw new FailException("Unable to instantiate " + derived.FullName + ".", e);
            }
        }

        /// <summary>
        /// Creates an instance of the IPersistentObject using the default broker context (in memory)
        /// </summary>
        /// <returns>
        /// An instance implementing the IPersistentDataObject.
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// <exception cref="NotImplementedException">Thrown when not yet implemented.</exception>
        /// </remarks>
        public static IPersistentDataObject CreateIPersistentDataObject()
        {
            return CreateIPersistentDataObject(defaultContext);
        }

        /// <summary>
        /// Creates an instance of the IPersistentObject using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IPersistentDataObject.
        /// </returns>
        public static IPersistentDataObject CreateIPersistentDataObject(Broker contextBroker)
        {
            // A null context means the DEFAULT context. The same rule holds for every Create
            // method in this class.
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // check whether a factory instance is already determined for this implementation (key is the broker IDictionary implementation).
            IDataObjectCreate factory;

            // Once a broker has been found to supply an IDataObjectCreate, all four data object
            // kinds and IDataAttribute are created through that cached factory, without going
            // through the broker.
            if (TryGetDataObjectCreate(contextBroker, out factory))
            {
                return factory.CreateIPersistentDataObject();
            }

            // On a cache miss the broker creates an instance for the interface key. If that
            // instance is also an IDataObjectCreate, it is stored as the factory for this broker,
            // and a second instance is then made through it. The first instance is not returned.
            IPersistentDataObject result = (IPersistentDataObject)contextBroker.CreateInstance(iPersistentDataObjectBrokerKey);

            factory = result as IDataObjectCreate;

            if (factory != null)
            {
                lock (dataObjectCreate) { dataObjectCreate[contextBroker] = factory; }
                result = factory.CreateIPersistentDataObject();
            }
            else
            {
                // Without IDataObjectCreate nothing is cached. Every call then goes through the
                // broker again and logs this message with a stack trace.
                Log.LogInfo(LogEvent.daiutil, "No support for IDataObjectCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of the IHierarchicalDataObject using the default broker context (in memory)
        /// </summary>
        /// <returns>
        /// An instance implementing the IHierarchicalDataObject
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// <exception cref="NotImplementedException">Thrown when not yet implemented.</exception>
        /// </remarks>
        public static IHierarchicalDataObject CreateIHierarchicalDataObject()
        {
            return CreateIHierarchicalDataObject(defaultContext);
        }

        /// <summary>
        /// Creates an instance of the IHierarchicalDataObject using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IHierarchicalDataObject
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IHierarchicalDataObject CreateIHierarchicalDataObject(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // check whether a factory instance is already determined for this implementation (key is the broker IDictionary implementation).
            IDataObjectCreate factory;

            if (TryGetDataObjectCreate(contextBroker, out factory))
            {
                return factory.CreateIHierarchicalDataObject();
            }

            IHierarchicalDataObject result = (IHierarchicalDataObject)contextBroker.CreateInstance(iHierarchicalDataObjectBrokerKey);

            factory = result as IDataObjectCreate;

            if (factory != null)
            {
                lock (dataObjectCreate) { dataObjectCreate[contextBroker] = factory; }
                result = factory.CreateIHierarchicalDataObject();
            }
            else
            {
                Log.LogInfo(LogEvent.daiutil, "No support for IDataObjectCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of the IHierarchicalDataObjectModify using the default broker context (in memory)
        /// </summary>
        /// <returns>
        /// An instance implementing the IHierarchicalDataObjectModify
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// <exception cref="NotImplementedException">Thrown when not yet implemented.</exception>
        /// </remarks>
        public static IHierarchicalDataObjectModify CreateIHierarchicalDataObjectModify()
        {
            return CreateIHierarchicalDataObjectModify(defaultContext);
        }

        /// <summary>
        /// Creates an instance of the IHierarchicalDataObjectModify using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IHierarchicalDataObjectModify
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IHierarchicalDataObjectModify CreateIHierarchicalDataObjectModify(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // check whether a factory instance is already determined for this implementation (key is the broker IDictionary implementation).
            IDataObjectCreate factory;

            if (TryGetDataObjectCreate(contextBroker, out factory))
            {
                return factory.CreateIHierarchicalDataObjectModify();
            }

            IHierarchicalDataObjectModify result = (IHierarchicalDataObjectModify)contextBroker.CreateInstance(iHierarchicalDataObjectModifyBrokerKey);

            factory = result as IDataObjectCreate;

            if (factory != null)
            {
                lock (dataObjectCreate) { dataObjectCreate[contextBroker] = factory; }
                result = factory.CreateIHierarchicalDataObjectModify();
            }
            else
            {
                Log.LogInfo(LogEvent.daiutil, "No support for IDataObjectCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of the IDataObject using the default broker context (in memory)
        /// </summary>
        /// <returns>
        /// An instance implementing the IDataObject
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// <exception cref="NotImplementedException">Thrown when not yet implemented.</exception>
        /// </remarks>
        public static IDataObject CreateIDataObject()
        {
            return CreateIDataObject(defaultContext);
        }

        /// <summary>
        /// Creates an instance of the IDataObject using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDataObject
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDataObject CreateIDataObject(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // check whether a factory instance is already determined for this implementation (key is the broker IDictionary implementation).
            IDataObjectCreate factory;

            if (TryGetDataObjectCreate(contextBroker, out factory))
            {
                return factory.CreateIDataObject();
            }

            IDataObject result = (IDataObject)contextBroker.CreateInstance(iDataObjectBrokerKey);

            factory = result as IDataObjectCreate;

            if (factory != null)
            {
                lock (dataObjectCreate) { dataObjectCreate[contextBroker] = factory; }
                result = factory.CreateIDataObject();
            }
            else
            {
                Log.LogInfo(LogEvent.daiutil, "No support for IDataObjectCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of the IDataAttribute using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object creation.
        /// </param>
        /// <returns>
        /// The newly allocated IDataAttribute object instance
        /// </returns>
        public static IDataAttribute CreateIDataAttribute(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // check whether a factory instance is already determined for this implementation (key is the broker IDictionary implementation).
            IDataObjectCreate factory;

            if (TryGetDataObjectCreate(contextBroker, out factory))
            {
                return factory.CreateIDataAttribute();
            }

            IDataAttribute result = (IDataAttribute)contextBroker.CreateInstance(iDataAttributeBrokerKey);

            factory = result as IDataObjectCreate;

            if (factory != null)
            {
                lock (dataObjectCreate) { dataObjectCreate[contextBroker] = factory; }
                result = factory.CreateIDataAttribute();
            }
            else
            {
                Log.LogInfo(LogEvent.daiutil, "No support for IDataObjectCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }

            return result;
        }

        /// <summary>
        /// Looks up the cached data object creator of the broker context.
        /// </summary>
        /// <param name="contextBroker">context to be used for object or instance creation.</param>
        /// <param name="factory">the cached data object creator, if any.</param>
        /// <returns>True if a creator is cached for the context.</returns>
        private static bool TryGetDataObjectCreate(Broker contextBroker, out IDataObjectCreate factory)
        {
            // The cache is read and written only under a lock on the dictionary itself, because
            // brokers are used from several threads.
            lock (dataObjectCreate)
            {
                return dataObjectCreate.TryGetValue(contextBroker, out factory);
            }
        }

        /// <summary>
        /// Gets the data attribute creator.
        /// </summary>
        /// <param name="contextBroker">context to be used for object or instance creation.</param>
        /// <returns>The data attribute creator, or null if the context does not support it.</returns>
        private static IDataAttributeCreate GetIDataAttributeCreator(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory;
            bool found;
            lock (dataAttributeCreate)
            {
                found = dataAttributeCreate.TryGetValue(contextBroker, out factory);
            }
            if (found)
            {
                return factory;
            }
            // The attribute creator is the IDataAttribute instance itself, when it also implements
            // IDataAttributeCreate. This call may also fill the data object cache for the broker.
            factory = CreateIDataAttribute(contextBroker) as IDataAttributeCreate;
            lock (dataAttributeCreate)
            {
                // A null result is cached too. The lookup above then finds the entry and returns
                // null, so a broker without IDataAttributeCreate is probed only once, and every
                // value creation takes the broker-key path below.
                dataAttributeCreate[contextBroker] = factory;
            }
            if (factory == null)
            {
                Log.LogInfo(LogEvent.daiutil, "Could not find IDataAttributeCreate: " + contextBroker + SystemConstants.eol + ExceptionHelper.GetStackTraceFromCurrentThread());
            }
            return factory;
        }

        /// <summary>
        /// Creates an instance of the IString using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IString
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IString CreateIString(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            // When the context has an attribute creator, the value comes from it. Otherwise the
            // broker creates it from the broker key set up in InitAllBrokers.
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIString();
            }
            IString result = (IString)contextBroker.CreateInstance(iStringBrokerKey);
            // Debug.Assert is compiled only into DEBUG builds. Elsewhere a null from the broker is
            // returned as it is.
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IInt16 using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt16
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt16 CreateIInt16(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt16();
            }
            IInt16 result = (IInt16)contextBroker.CreateInstance(iInt16BrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IUInt16 using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IUInt16
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IUInt16 CreateIUInt16(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIUInt16();
            }
            IUInt16 result = (IUInt16)contextBroker.CreateInstance(iUInt16BrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IInt32 using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt32
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt32 CreateIInt32(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt32();
            }
            IInt32 result = (IInt32)contextBroker.CreateInstance(iInt32BrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IUInt32 using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IUInt32
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IUInt32 CreateIUInt32(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIUInt32();
            }
            IUInt32 result = (IUInt32)contextBroker.CreateInstance(iUInt32BrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IInt64 using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt64
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt64 CreateIInt64(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt64();
            }
            IInt64 result = (IInt64)contextBroker.CreateInstance(iInt64BrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the ISingle using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the ISingle
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static ISingle CreateISingle(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateISingle();
            }
            ISingle result = (ISingle)(contextBroker.CreateInstance(iSingleBrokerKey));
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IDouble using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDouble
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDouble CreateIDouble(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIDouble();
            }
            IDouble result = (IDouble)contextBroker.CreateInstance(iDoubleBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of the IDataROID using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDataROID
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDataROID CreateIDataROID(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIDataROID();
            }
            IDataROID result = (IDataROID)contextBroker.CreateInstance(iDataROIDBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IString array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IString array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IStringArray CreateIStringArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIStringArray();
            }
            IStringArray result = (IStringArray)contextBroker.CreateInstance(iStringArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IInt16 array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt16 array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt16Array CreateIInt16Array(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt16Array();
            }
            IInt16Array result = (IInt16Array)contextBroker.CreateInstance(iInt16ArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IUInt16 array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IUInt16 array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IUInt16Array CreateIUInt16Array(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIUInt16Array();
            }
            IUInt16Array result = (IUInt16Array)contextBroker.CreateInstance(iUInt16ArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IInt32 array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt32 array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt32Array CreateIInt32Array(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt32Array();
            }
            IInt32Array result = (IInt32Array)contextBroker.CreateInstance(iInt32ArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IUInt32 array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IUInt32 array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IUInt32Array CreateIUInt32Array(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIUInt32Array();
            }
            IUInt32Array result = (IUInt32Array)contextBroker.CreateInstance(iUInt32ArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IInt64 array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IInt64 array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IInt64Array CreateIInt64Array(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIInt64Array();
            }
            IInt64Array result = (IInt64Array)contextBroker.CreateInstance(iInt64ArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an ISingle array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the ISingle array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static ISingleArray CreateISingleArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateISingleArray();
            }
            ISingleArray result = (ISingleArray)contextBroker.CreateInstance(iSingleArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IDouble array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDouble array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDoubleArray CreateIDoubleArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIDoubleArray();
            }
            IDoubleArray result = (IDoubleArray)contextBroker.CreateInstance(iDoubleArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IDataROIDArray array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDataROIDArray array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDataROIDArray CreateIDataROIDArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIDataROIDArray();
            }
            IDataROIDArray result = (IDataROIDArray)contextBroker.CreateInstance(iDataROIDArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IByteArray array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IByteArray array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IByteArray CreateIByteArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIByteArray();
            }
            IByteArray result = (IByteArray)contextBroker.CreateInstance(iByteArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of an IDataObject array using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDataObject array
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDataObjectArray CreateIDataObjectArray(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIDataObjectArray();
            }
            IDataObjectArray result = (IDataObjectArray)contextBroker.CreateInstance(iDataObjectArrayBrokerKey);
            System.Diagnostics.Debug.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Creates an instance of IBulkData using the broker context
        /// </summary>
        /// <param name="contextBroker">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IBulkData
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IBulkData CreateIBulkData(Broker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = defaultContext;
            }
            IDataAttributeCreate factory = GetIDataAttributeCreator(contextBroker);
            if (factory != null)
            {
                return factory.CreateIBulkData();
            }
            // Unlike the other value creators, a null bulk data result is not asserted here.
            IBulkData result = (IBulkData)contextBroker.CreateInstance(iBulkDataBrokerKey);

            return result;
        }



        /// <summary>
        /// Creates an instance of an IDataAttributeValue array using the broker context
        /// </summary>
        /// <param name="pmsRepresentation">pmsVR representation to be created</param>
        /// <param name="context">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing the IDataAttributeValue
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="BrokerObjectCreationException">
        /// Thrown when the object can not be created since the required implementation class can not be resolved by the broker.
        /// </exception>
        /// </remarks>
        public static IDataAttributeValue CreateIDataAttributeValue(int pmsRepresentation, Broker context)
        {

            switch (pmsRepresentation)
            {
                case (int)VRStringUtil.pmsVR.PmsVrByteArray:
                    return CreateIByteArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrSS:
                    return CreateIInt16(context);

                case (int)VRStringUtil.pmsVR.PmsVrSSArray:
                    return CreateIInt16Array(context);

                case (int)VRStringUtil.pmsVR.PmsVrUS:
                    return CreateIUInt16(context);

                case (int)VRStringUtil.pmsVR.PmsVrUSArray:
                    return CreateIUInt16Array(context);

                case (int)VRStringUtil.pmsVR.PmsVrSL:
                    return CreateIInt32(context);

                case (int)VRStringUtil.pmsVR.PmsVrSLArray:
                    return CreateIInt32Array(context);

                case (int)VRStringUtil.pmsVR.PmsVrUL:
                    return CreateIUInt32(context);

                case (int)VRStringUtil.pmsVR.PmsVrULArray:
                    return CreateIUInt32Array(context);

                case (int)VRStringUtil.pmsVR.PmsVrISQ:
                    return CreateIInt64(context);

                case (int)VRStringUtil.pmsVR.PmsVrISQArray:
                    return CreateIInt64Array(context);

                case (int)VRStringUtil.pmsVR.PmsVrFL:
                    return CreateISingle(context);

                case (int)VRStringUtil.pmsVR.PmsVrFLArray:
                    return CreateISingleArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrFD:
                    return CreateIDouble(context);

                case (int)VRStringUtil.pmsVR.PmsVrFDArray:
                    return CreateIDoubleArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrString:
                    return CreateIString(context);

                case (int)VRStringUtil.pmsVR.PmsVrStringArray:
                    return CreateIStringArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrDataObject:
                    // The created data object is cast to IDataAttributeValue. The cast throws
                    // InvalidCastException if the implementation does not also implement that
                    // interface.
                    return (IDataAttributeValue)CreateIDataObject(context);

                case (int)VRStringUtil.pmsVR.PmsVrDataObjectArray:
                    return CreateIDataObjectArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrAudit:
                    return CreateIDataROID(context);

                case (int)VRStringUtil.pmsVR.PmsVrAuditArray:
                    return CreateIDataROIDArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrBinary:
                    // Binary and byte array representations both produce an IByteArray. The two
                    // differ only in the VR that SetAttribute passes when storing.
                    return CreateIByteArray(context);

                case (int)VRStringUtil.pmsVR.PmsVrPixelMatic:
                    return CreateIBulkData(context);

                default:
                    {
                        string message = "Cannot create IDataAttributeValue for " + pmsRepresentation;
                        Log.LogWarning(LogEvent.daiutil, message);
                        // An unsupported VR throws the same BrokerObjectCreationException as a
                        // failed broker lookup. CreateDataAttributeValue catches it, logs it and
                        // returns null.
                        throw new BrokerObjectCreationException(message);
                    }
            }
        }

        /// <summary>
        /// Creates an instance of IDataObject using the context
        /// </summary>
        /// <param name="objectType">
        /// object type used to determine the object type
        /// </param>
        /// <param name="dataDictionary">
        /// data dictionary of the current factory's context in which the type was defined
        /// </param>
        /// <param name="context">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject
        /// </returns>
        public static IDataObject CreateDataObject(string objectType, IDataDictionary dataDictionary, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            if ((objectType != null) && (objectType.Length == 0))
            {
                // An empty object type is treated as null, so both take the same path in the
                // nested-type check and in Init.
                objectType = null;
            }
            // a method in IPrototypeRepresentation cannot be applied since the command will then loop infinitely
            bool isNested = DAIDictionaryUtil.IsNestedObjectType(objectType, dataDictionary);
            // on the basis of the kind of object type,
            // either a (pure) data object or persistent data object is instantiated
            IDataObject result;
            // Nested object types get a plain data object; every other type, including null, gets
            // a persistent data object.
            if (isNested)
            {
                result = CreateIDataObject(context);
            }
            else
            {
                result = CreateIPersistentDataObject(context);
            }

            System.Diagnostics.Debug.Assert(result != null);

            // initializes the newly created data object
            if (result is IPkgDataObject)
            {
                // a method in IPrototypeRepresentation cannot be applied
                // the command IPkgDataObject.init(objectType) will loop infinitely when passed only
                // therefore applies IDataObject.init(objectType) in this case
                (result as IPkgDataObject).Init(objectType, dataDictionary);
            }
            else
            {
                // Objects that are not IPkgDataObject are initialized with the type only, and the
                // dictionary argument is not used for them.
                result.Init(objectType);
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of IDataObject using the IBrokerContext
        /// </summary>
        /// <param name="objectType">
        /// object type used to determine the object type
        /// </param>
        /// <param name="dataDictionary">
        /// data dictionary context in which the type was defined
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject
        /// </returns>
        public static IDataObject CreateDataObject(string objectType, IDataDictionary dataDictionary, string brokerContext)
        {
            Broker context = CreateBroker(brokerContext);
            return CreateDataObject(objectType, dataDictionary, context);
        }

        /// <summary>
        /// Creates an instance of IDataObject in the default context, with the object type defined in
        /// the complete dictionary of all information models
        /// </summary>
        /// <param name="objectType">
        /// object type used to determine the object type
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject
        /// </returns>
        public static IDataObject CreateDataObject(string objectType)
        {
            return CreateDataObject(objectType, DAIDictionaryUtil.CompleteMultiDictionary, defaultContext);
        }

        /// <summary>
        /// Creates a copy of a data object using the IBrokerContext
        /// </summary>
        /// <param name="dataObject">
        /// object to be copied
        /// </param>
        /// <param name="dataDict">
        /// data dictionary to be used. If null is given, the dictionary of the original object is used.
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject
        /// </returns>
        public static IDataObject CopyDataObject(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            return Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyDataObject(dataObject, dataDict, brokerContext);
        }

        /// <summary>
        /// Creates a shallow copy of a data object using the broker context.
        /// </summary>
        /// <param name="dataObject">
        /// dataObject to be copied.
        /// </param>
        /// <param name="dataDict">
        /// data dictionary to be used. If null is given, the dictionary of the original object is used.
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject.
        /// </returns>
        /// <remarks>
        /// Note that the copy constructors must not be used to create shallow copies.
        /// </remarks>
        public static IDataObject ShallowCopyDataObject(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            // assert is done in IIDataObjectViewer

            if (dataObject == null)
            {
                return null;
            }

            // The copy is created in the given context with the same kind as the original. It gets
            // its dictionary and ROID here, before Init is called.
            IDataObject copy = InitDataObjectCopy(dataObject, dataDict, brokerContext);

            if (copy == null)
            {
                return null;
            }



            // initializes various copy attributes
            copy.Init(GetObjectType(dataObject, null));

            // Init must run before the attributes are moved, because Init is applied to the copy
            // after the dictionary has been set and before it holds any attributes.
            DAIUpdateUtil.MoveAllAttributes(dataObject, copy, false);

            return copy;
        }

        /// <summary>
        /// Creates a copy of the dataObject by using the information
        /// contained in the data dictionary and of the objectType and IBrokerContext.
        /// </summary>
        /// <remarks>
        /// Note that the copy constructors must not be used to create new instances.
        /// To guarantee that attributes (including its stored values) are not shared between the original
        /// data object and the copy they are copied into the new object by using the attribute's
        /// IDataAttributeValue.GetInitCopy methods.
        /// </remarks>
        /// <param name="dataObject">
        /// data object which is to be copied.
        /// </param>
        /// <param name="objectType">
        /// object type used to contruct the copy. The attributes of particular interest
        /// are determined and copied by using the information
        /// contained in the data dictionary and the (PMS) representation (VR) from the original
        /// </param>
        /// <param name="dataDict">
        /// dictionary for the copy construction. If null is provided the dictionary of the dataObject is used.
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject containing the copied values of the original dataObject.
        /// </returns>
        public static IDataObject CopyDataObjectViaDictionary(IDataObject dataObject, string objectType, IDataDictionary dataDict, string brokerContext)
        {
            if (dataObject == null)
            {
                return null;
            }

            IDataObject copy = InitDataObjectCopy(dataObject, dataDict, brokerContext);

            if (copy == null)
            {
                return null;
            }

            string type = GetObjectType(dataObject, objectType);

            copy.Init(type);

            // Unlike ShallowCopyDataObject, the attributes are filtered into the copy, so only
            // what FilterObject accepts for the new type and dictionary arrives. The broker name
            // is resolved again here for the attribute values.
            DataObjectUtil.FilterObject(copy /* to */, dataObject /* from */, true /* overwrite */, false /* force */, 1, CreateBroker(brokerContext));

            // MoveAllAttributes is not sufficient since the filtering must restrict to the data dictionary

            return copy;
        }

        /// <summary>
        /// sets or removes an attribute using the information given on the information model and provided value.
        /// </summary>
        /// <remarks>
        /// This command determines whether the attribute shall be set or the stored value removed.
        /// In the latter case, the tag will be removed.
        /// Otherwise (even in the case of an empty value perhaps verified to be legal),
        /// the entry of the tag is set to stored the new value.
        /// </remarks>
        /// <param name="dataObject">
        /// data object, where the value shall be applied.
        /// </param>
        /// <param name="attributeDefinition">
        /// data attribute definition where the tag and the representation is provided
        /// </param>
        /// <param name="val">
        /// value to set in the attribute
        /// </param>
        public static void SetOrRemoveAttribute(
            IDataObjectWriteAccess dataObject,
            IDataAttributeDefinition attributeDefinition,
            string val)
        {
            uint tag = attributeDefinition.Tag;
            // if the tag is not provided, remove the attribute that may be present
            if ((val == null) || (val.Equals("null")))
            {
                // The literal text "null" counts as no value, just like a null reference, and
                // removes the tag.
                RemoveDataAttribute(dataObject, tag);
            }
            else
            {
                // Any other string, even an empty one, is parsed and set according to the
                // representation from the definition.
                int pmsVR = attributeDefinition.Representation;
                SetAttribute(dataObject, tag, pmsVR, val);
            }
        }

        /// <summary>
        /// Sets an attribute using the provided tag, pmsVR and the provided value.
        /// </summary>
        /// <param name="dataObject">
        /// data object, where the value shall be applied.
        /// </param>
        /// <param name="tag">
        /// the tag of the to be set attribute
        /// </param>
        /// <param name="pmsVR">
        /// the pms value representation of the attribute to be set (because the attribute may not
        /// be contained in a dictionary)
        /// </param>
        /// <param name="val">
        /// the value of the to be set value. For arrays the IStringArray is used to seperate the
        /// different entries
        /// </param>
        public static void SetAttribute(
            IDataObjectWriteAccess dataObject,
            uint tag,
            int pmsVR,
            string val)
        {
            // this is the more powerful application: the PMS VR is provided and used
            switch (pmsVR)
            {

                case (int)VRStringUtil.pmsVR.PmsVrByteArray:
                    {
                        // Array values are split on ", ". A leading "n{...}" pads the array to n
                        // entries. For example, "4{1, 2}" gives {1, 2, 0, 0}.
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        byte[] result = new byte[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            // Entries are null only where StringToStringArray padded the array up
                            // to the repeater count. Those entries keep the element default of 0.
                            if (values[i] != null)
                            {
                                // byte.Parse throws OverflowException for values outside 0..255,
                                // such as "256", and FormatException for text like "0x10". One bad
                                // entry aborts the whole attribute.
                                result[i] = byte.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIByteArray(dataObject, tag, result);
                        break;
                    }
                case (int)VRStringUtil.pmsVR.PmsVrBinary:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        byte[] result = new byte[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = byte.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIBinary(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrSS:
                    // The invariant culture fixes the number format regardless of the thread
                    // culture. For the float and double cases this means "1.5" parses to 1.5 and
                    // "1,5" fails.
                    SetIInt16(dataObject, tag, Int16.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrSSArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        short[] result = new short[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = Int16.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIInt16Array(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrUS:
                    SetIUInt16(dataObject, tag, UInt16.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrUSArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        ushort[] result = new ushort[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = UInt16.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIUInt16Array(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrSL:
                    SetIInt32(dataObject, tag, Int32.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrSLArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        int[] result = new int[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = Int32.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIInt32Array(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrUL:
                    SetIUInt32(dataObject, tag, UInt32.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrULArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        uint[] result = new uint[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = UInt32.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIUInt32Array(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrISQ:
                    SetIInt64(dataObject, tag, Int64.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrISQArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        Int64[] result = new Int64[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = Int64.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIInt64Array(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrFL:
                    SetISingle(dataObject, tag, Single.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrFLArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        float[] result = new float[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = Single.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetISingleArray(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrFD:
                    SetIDouble(dataObject, tag, System.Double.Parse(val, CultureInfo.InvariantCulture));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrFDArray:
                    {
                        string[] values = StringToStringArray(val, ", ");
                        int numItems = values.Length;
                        double[] result = new double[numItems];
                        for (int i = 0; i < numItems; i++)
                        {
                            if (values[i] != null)
                            {
                                result[i] = System.Double.Parse(values[i], CultureInfo.InvariantCulture);
                            }
                        }

                        SetIDoubleArray(dataObject, tag, result);
                        break;
                    }

                case (int)VRStringUtil.pmsVR.PmsVrString:
                    // A single string is stored unsplit, so commas and braces in it stay part of
                    // the value.
                    SetIString(dataObject, tag, val);
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrStringArray:
                    // String arrays keep null entries from the repeater padding, unlike the
                    // numeric arrays, which turn them into 0.
                    SetIStringArray(dataObject, tag, StringToStringArray(val, ", "));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrDataObject:
                    // The nested object is parsed with the dictionary of the target object. A
                    // parse that fails in any way stores a null data object under the tag.
                    SetIDataObject(dataObject, tag, StringToDataObject((IDataObject)dataObject, val));
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrDataObjectArray:
                    // Data object arrays and pixel data cannot be given as text; both always
                    // throw.
                    throw new FailException("**not implemented** pmsVR " + pmsVR);

                case (int)VRStringUtil.pmsVR.PmsVrPixelMatic:
                    throw new FailException("**not implemented** pmsVR " + pmsVR);

                case (int)VRStringUtil.pmsVR.PmsVrAudit:
                    SetIDataROID(dataObject, tag, val);
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrAuditArray:
                    SetIDataROIDArray(dataObject, tag, StringToStringArray(val, ", "));
                    break;

                default:
                    // VRs without a case here, including -1, throw instead of being ignored.
                    throw new FailException("**unknown** pmsVR " + pmsVR);

            }

        }

        /// <summary>
        /// Sets an attribute using the provided tag, pmsVR and the provided value.
        /// </summary>
        /// <param name="dataObject">
        /// data object, where the value shall be applied.
        /// </param>
        /// <param name="tag">
        /// the tag of the to be set attribute.
        /// </param>
        /// <param name="pmsVR">
        /// the pms value representation of the attribute to be set 
        /// (because the attribute may not be contained in a dictionary).
        /// </param>
        /// <param name="val">
        /// the value of the to be set value. For arrays the IStringArray is used to separate the
        /// different entries
        /// </param>
        /// <param name="dataObjectFactory">
        /// factory for the (empty) creation of the value
        /// </param>
        public static void SetAttribute(
            IDataObjectWriteAccess dataObject,
            uint tag,
            int pmsVR,
            IDataAttributeValue val,
            IDataObjectFactory dataObjectFactory)
        {

            if (val == null)
            {
                // A null value is replaced by an empty value of the given VR. It is made in the
                // DEFAULT context from the complete dictionary, with no object type, so no
                // object-type check applies.
                val = CreateDataAttributeValue(pmsVR, tag, null, DAIDictionaryUtil.CompleteMultiDictionary, "DEFAULT");
                val.InitFrom(null);
            }

            Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.SetAttribute(dataObject, tag, pmsVR, val, dataObjectFactory);

        }

        /// <summary>
        /// Sets an attribute using the provided tag, pmsVR and the provided value.
        /// </summary>
        /// <param name="dataObject">
        /// data object, where the value shall be applied.
        /// </param>
        /// <param name="tag">
        /// the tag of the to be set attribute.
        /// </param>
        /// <param name="pmsVR">
        /// the pms value representation of the attribute to be set 
        /// (because the attribute may not be contained in a dictionary).
        /// </param>
        /// <param name="dicomVR">
        /// the DICOM VR representation of the attribute to be set.
        /// </param>
        /// <param name="val">
        /// the value of the to be set value. For arrays the IStringArray is used to separate the
        /// different entries
        /// </param>
        /// <param name="dataObjectFactory">
        /// factory for the (empty) creation of the value.
        /// </param>
        /// <param name="dataDictionary">
        /// optional dictionary for the creation of the attribute (MIM19462.discussion)
        /// </param>
        /// <remarks>
        /// Note that the information for the dicom VR is filed.
        /// This is good to handel this information in the data access way without known a specific dictionary.
        /// </remarks>
        public static void SetAttribute(IDataObjectWriteAccess dataObject,
                                        uint tag,
                                        int pmsVR,
                                        int dicomVR,
                                        IDataAttributeValue val,
                                        IDataObjectFactory dataObjectFactory,
                                        IDataDictionary dataDictionary)
        {
            if (val == null)
            {
                // Same as above, but the caller's dictionary is used, and it may be null, in which
                // case no dictionary checks run.
                val = CreateDataAttributeValue(pmsVR, tag, null, dataDictionary, "DEFAULT");
                val.InitFrom(null);
            }

            Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.SetAttribute(dataObject, tag, pmsVR, dicomVR, val, dataObjectFactory, dataDictionary);
        }

        /// <summary>
        /// Converts a string into a IDataObject
        /// </summary>
        /// <param name="dataObject">the data object whose dictionary is used.</param>
        /// <param name="val">whole string containing all dataObject specific information</param>
        /// <returns>
        /// The IDataObject.
        /// </returns>
        /// <example>
        /// The format of the argument 'val' is:
        /// ObjectTypeName [(x...x)] tag{stringversion} [tag{stringversion}]...
        /// </example>
        private static IDataObject StringToDataObject(IDataObject dataObject, string val)
        {
            if ((val == null) || (val.Length == 0))
            {
                return null;
            }
            // extracts the object type and the optional repeater
            int pos = val.IndexOf(' ');
            // A string without a space, or one that starts with a space, gives null. An object
            // type alone, without attributes, is therefore not accepted.
            if (pos <= 0)
            {
                return null;
            }
            // object type
            string objectType = val.Substring(0, pos);
            // tries to get the data dictionary of calling object
            IDataDictionary dataDict = null;
            if (dataObject is IGetDataDictionary)
            {
                dataDict = (dataObject as IGetDataDictionary).Dictionary;
            }

            // Without the caller's dictionary there is no way to resolve attribute names, so the
            // parse ends with null. The cast of null to string below selects the overload that
            // maps a null broker name to the default context.
            if (dataDict == null)
            {
                return null;
            }
            // object instantiation
            IDataObject result = CreateDataObject(objectType, dataDict, (string)null);

            // optional decimal repeater
            StringBuilder optional = new StringBuilder();
            int length = val.Length;
            // Scans from the space after the type. Digits form an optional repeater and spaces are
            // skipped. The first other character starts the attribute list, so for "Type name{v}"
            // the list is "name{v}".
            for (; pos < length; pos++)
            {
                char c = val[pos];
                if (c == '{')
                {
                    // A '{' with no digits before it leaves val unchanged, type name included. The
                    // first split item then has its '{' after that name, so the type name becomes
                    // part of the attribute name.
                    if (optional.Length == 0)
                    {
                        break;
                    }
                    try
                    {
                        // the result is only used to check that the assumption of a decimal string is true
                        int.Parse(optional.ToString(), CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        break;
                    }

                    // removes the enclosing brackets
                    val = val.Substring(pos + 1);
                    // After the repeater's '{' the rest up to its last character, the closing '}',
                    // is kept. For "T 2{a{1}}" this gives "a{1}". A remainder of one character is
                    // just that bracket and leaves an empty list.
                    if (val.Length > 1)
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                    else
                    {
                        val = "";
                    }

                    break;
                }

                if (Char.IsDigit(c))
                {
                    optional.Append(c);
                }

                else if (Char.GetUnicodeCategory(c) != UnicodeCategory.SpaceSeparator)
                {
                    // This is the normal exit: val now starts at the first attribute name.
                    val = val.Substring(pos); break;
                }
            }

            // iteration (split only outside of {...}, as a value may hold ", ")
            string[] attributes = val.Length == 0 ? new string[0] : System.Text.RegularExpressions.Regex.Split(val, @", (?=(?>[^{}]+|\{(?<d>)|\}(?<-d>))*$)");

            // The split above breaks on ", " only where the rest of the string has no unmatched
            // '}', which means only outside braces. "A{1, 2}, B{x}" therefore gives "A{1, 2}" and
            // "B{x}".
            foreach (string v in attributes)
            {
                // attribute
                string v1 = v;
                pos = v1.IndexOf('{');
                // Each item must be name{value}. An item without a name or without a '{' aborts
                // the whole parse with null, and attributes already set are dropped.
                if (pos <= 0)
                {
                    return null;
                }

                string name = v1.Substring(0, pos);

                // The last character is taken to be the closing '}' and is removed unchecked.
                // "A{}" gives an empty value.
                v1 = v1.Substring(pos + 1);
                // removes the closing bracket
                if (v1.Length > 1)
                {
                    v1 = v1.Substring(0, v1.Length - 1);
                }
                else
                {
                    v1 = "";
                }

                IDataAttributeDefinition attributeDefinition = DAIDictionaryUtil.GetAttributeDefinition(name, dataDict, false);

                // Names are looked up in the dictionary of the calling object. One unknown name
                // rejects the whole string.
                if (attributeDefinition == null)
                {
                    return null;
                }

                uint tag = attributeDefinition.Tag;
                int pmsVR = attributeDefinition.Representation;

                // The text goes through the string SetAttribute again, so a value of data object
                // VR is parsed recursively by this method.
                SetAttribute((IDataObjectWriteAccess)result, tag, pmsVR, v1);

            }

            return result;
        }

        /// <summary>
        /// Removes an existing tag, if there is one
        /// </summary>
        /// <param name="dataObject">
        /// dataobject out of which the tag shall be removed
        /// </param>
        /// <param name="tag">
        /// tag that shall be removed
        /// </param>
        private static void RemoveDataAttribute(IDataObjectWriteAccess dataObject,
                                                           uint tag)
        {
            dataObject.RemoveTag(tag);
        }

        /// <summary>
        /// Set all string values for the supplied attribute (PMS VR is IString) 
        /// 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIString(IDataObjectWriteAccess dataObject, uint tag, string val)
        {
            string[] values = new string[] { val };
            // Single values are stored as a one-element array. -1 is passed as the DICOM VR, the
            // value this class uses for unknown. The other setters follow the same pattern.
            dataObject.SetString(tag, (int)VRStringUtil.pmsVR.PmsVrString, unknown, values);
        }
        /// <summary>
        /// Set all string values for the supplied attribute (PMS VR is IStringArray) 
        ///  
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIStringArray(IDataObjectWriteAccess dataObject, uint tag, string[] values)
        {
            dataObject.SetString(tag, (int)VRStringUtil.pmsVR.PmsVrStringArray, unknown, values);
        }

        /// <summary>
        /// Set all byte values for the supplied attribute (PMS VR is IByteArray) 
        /// 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIByteArray(IDataObjectWriteAccess dataObject, uint tag, byte[] values)
        {
            dataObject.SetByte(tag, (int)VRStringUtil.pmsVR.PmsVrByteArray, unknown, values);
        }

        /// <summary>
        /// Set all byte values for the supplied attribute (PMS VR is IBinary) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIBinary(IDataObjectWriteAccess dataObject, uint tag, byte[] values)
        {
            dataObject.SetByte(tag, (int)VRStringUtil.pmsVR.PmsVrBinary, unknown, values);
        }


        /// <summary>
        /// Set all short values for the supplied attribute (PMS VR is IInt16) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIInt16(IDataObjectWriteAccess dataObject, uint tag, Int16 val)
        {
            short[] values = new short[] { val };
            dataObject.SetInt16(tag, (int)VRStringUtil.pmsVR.PmsVrSS, unknown, values);
        }

        /// <summary>
        /// Set all short values for the supplied attribute (PMS VR is IInt16) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIInt16Array(IDataObjectWriteAccess dataObject, uint tag, Int16[] values)
        {
            dataObject.SetInt16(tag, (int)VRStringUtil.pmsVR.PmsVrSSArray, unknown, values);
        }

        /// <summary>
        /// Set all unsigned values for the supplied attribute (PMS VR is IUInt16) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIUInt16(IDataObjectWriteAccess dataObject, uint tag, UInt16 val)
        {
            ushort[] values = new ushort[] { val };
            dataObject.SetUInt16(tag, (int)VRStringUtil.pmsVR.PmsVrUS, unknown, values);
        }

        /// <summary>
        /// Set all unsigned values for the supplied attribute (PMS VR is IUInt16) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="values">
        /// The value to be set.
        /// </param>
        public static void SetIUInt16Array(IDataObjectWriteAccess dataObject, uint tag, UInt16[] values)
        {
            dataObject.SetUInt16(tag, (int)VRStringUtil.pmsVR.PmsVrUSArray, unknown, values);
        }

        /// <summary>
        /// Set all int values for the supplied attribute (PMS VR is IInt32) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIInt32(IDataObjectWriteAccess dataObject, uint tag, Int32 val)
        {
            int[] values = new int[] { val };
            dataObject.SetInt32(tag, (int)VRStringUtil.pmsVR.PmsVrSL, unknown, values);
        }

        /// <summary>
        /// Set all int values for the supplied attribute (PMS VR is IInt32) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="values">
        /// The array of values to be set.
        /// </param>
        public static void SetIInt32Array(IDataObjectWriteAccess dataObject, uint tag, Int32[] values)
        {
            dataObject.SetInt32(tag, (int)VRStringUtil.pmsVR.PmsVrSLArray, unknown, values);
        }

        /// <summary>
        /// Set all unsigned int values for the supplied attribute (PMS VR is IUInt32) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>  
        public static void SetIUInt32(IDataObjectWriteAccess dataObject, uint tag, UInt32 val)
        {
            uint[] values = new uint[] { val };
            dataObject.SetUInt32(tag, (int)VRStringUtil.pmsVR.PmsVrUL, unknown, values);
        }

        /// <summary>
        /// Set all unsigned int values for the supplied attribute (PMS VR is IUInt32Array) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIUInt32Array(IDataObjectWriteAccess dataObject, uint tag, UInt32[] values)
        {
            dataObject.SetUInt32(tag, (int)VRStringUtil.pmsVR.PmsVrULArray, unknown, values);
        }

        /// <summary>
        /// Set all int values for the supplied attribute according to pmsVR representation (PMS VR is one of IUInt16, IUInt32, IInt16, IInt32) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="pmsRepresentation">
        /// the PMS value representation
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIntegerValue(IDataObjectWriteAccess dataObject, int pmsRepresentation, uint tag, int val)
        {
            // The int is cast to the target width without a range check. In an unchecked context
            // -1 as UL becomes 4294967295, and 70000 as US becomes 4464, which is 70000 - 65536.
            switch (pmsRepresentation)
            {
                case (int)VRStringUtil.pmsVR.PmsVrUL:
                    SetIUInt32(dataObject, tag, (uint)val);
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrSL:
                    SetIInt32(dataObject, tag, (int)val);
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrUS:
                    SetIUInt16(dataObject, tag, (ushort)val);
                    break;

                case (int)VRStringUtil.pmsVR.PmsVrSS:
                    {
                        SetIInt16(dataObject, tag, (short)val);
                    }
                    break;

                // Any other representation, including the array VRs, returns without setting
                // anything.
                default:
                    break;
            }
        }

        /// <summary>
        /// Set all int64 values for the supplied attribute (PMS VR is IInt64) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIInt64(IDataObjectWriteAccess dataObject, uint tag, Int64 val)
        {
            Int64[] values = new Int64[] { val };
            dataObject.SetInt64(tag, (int)VRStringUtil.pmsVR.PmsVrISQ, unknown, values);
        }

        /// <summary>
        /// Set all int64 values for the supplied attribute (PMS VR is IInt64) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="values">
        /// The values to be set.  
        /// </param>
        public static void SetIInt64Array(IDataObjectWriteAccess dataObject, uint tag, Int64[] values)
        {
            dataObject.SetInt64(tag, (int)VRStringUtil.pmsVR.PmsVrISQArray, unknown, values);
        }

        /// <summary>
        /// Set all float values for the supplied attribute (PMS VR is ISingle) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetISingle(IDataObjectWriteAccess dataObject, uint tag, Single val)
        {
            float[] values = new float[] { val };
            dataObject.SetSingle(tag, (int)VRStringUtil.pmsVR.PmsVrFL, unknown, values);
        }

        /// <summary>
        /// Set all float values for the supplied attribute (PMS VR is ISingle) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="values">
        /// The values to be set.  
        /// </param>
        public static void SetISingleArray(IDataObjectWriteAccess dataObject, uint tag, Single[] values)
        {
            dataObject.SetSingle(tag, (int)VRStringUtil.pmsVR.PmsVrFLArray, unknown, values);
        }

        /// <summary>
        /// Set all double values for the supplied attribute (PMS VR is IDouble) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIDouble(IDataObjectWriteAccess dataObject, uint tag, double val)
        {
            double[] values = new double[] { val };
            dataObject.SetDouble(tag, (int)VRStringUtil.pmsVR.PmsVrFD, unknown, values);
        }

        /// <summary>
        /// Set all double values for the supplied attribute (PMS VR is IDouble) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set.
        /// </param>
        /// <param name="values">
        /// The values to be set.  
        /// </param>
        public static void SetIDoubleArray(IDataObjectWriteAccess dataObject, uint tag, double[] values)
        {
            dataObject.SetDouble(tag, (int)VRStringUtil.pmsVR.PmsVrFDArray, unknown, values);
        }

        /// <summary>
        /// Set all DataROID values for the supplied attribute (PMS VR is IDataROID) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag for which the value is set
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>
        public static void SetIDataROID(IDataObjectWriteAccess dataObject, uint tag, string val)
        {
            string[] values = new string[] { val };
            dataObject.SetDataROID(tag, (int)VRStringUtil.pmsVR.PmsVrAudit, unknown, values);
        }

        /// <summary>
        /// Set all IDataROID values for the supplied attribute (PMS VR is IDataROIDArray) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="values">
        /// The values to be set.
        /// </param>
        public static void SetIDataROIDArray(IDataObjectWriteAccess dataObject, uint tag, string[] values)
        {
            dataObject.SetDataROID(tag, (int)VRStringUtil.pmsVR.PmsVrAuditArray, unknown, values);
        }

        /// <summary>
        /// Set all IDataROID values for the supplied attribute with a range of values (PMS VR is IDataROIDArray) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="maxValues">
        /// Maximal amount of values that shall be set.
        /// </param>
        /// <param name="rangeValues">
        /// The values to be set.
        /// </param>
        public static void SetIDataROIDArray(IDataObjectWriteAccess dataObject, uint tag, int maxValues, string[] rangeValues)
        {
            // The array is cut down to maxValues entries. For example, 5 values with maxValues 3
            // keep the first 3. A null array is passed on unchanged.
            if (rangeValues != null && rangeValues.Length > maxValues)
            {
                // Array.Resize allocates a new array and assigns it to the local reference, so the
                // caller's array keeps its length. A negative maxValues throws
                // ArgumentOutOfRangeException.
                Array.Resize(ref rangeValues, maxValues);
            }
            dataObject.SetDataROID(tag, (int)VRStringUtil.pmsVR.PmsVrAuditArray, unknown, rangeValues);
        }

        /// <summary>
        /// Set all values for the supplied attribute (PMS VR is DataObject) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="val">
        /// The value to be set.
        /// </param>        
        public static void SetIDataObject(IDataObjectWriteAccess dataObject, uint tag, IDataObject val)
        {
            IDataObject[] values = new IDataObject[] { val };
            dataObject.SetDataObject(tag, (int)VRStringUtil.pmsVR.PmsVrDataObject, unknown, values);
        }

        /// <summary>
        /// Set all values for the supplied attribute (PMS VR is DataObjectArray) 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set.
        /// </param>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="values">
        /// The values to be set.       
        /// </param>
        public static void SetIDataObjectArray(IDataObjectWriteAccess dataObject, uint tag, IDataObject[] values)
        {
            dataObject.SetDataObject(tag, (int)VRStringUtil.pmsVR.PmsVrDataObjectArray, unknown, values);
        }

        /// <summary>
        /// Set the values for the supplied attribute (PMS VR is IBulkData) 
        /// 
        /// </summary>
        /// <param name="dataObject">
        /// The dataObject on which the attribute is set
        /// </param>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="val">
        /// The value to be set.        
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        public static void SetIBulkData(IDataObjectWriteAccess dataObject, uint tag, byte[] val, Broker context)
        {
            // The bytes are wrapped in a bulk data object made in the given context, or in the
            // default context when that is null. The value is always stored as a one-element array
            // under the pixel VR.
            IBulkData[] values = new IBulkData[] { CreateIBulkData(val, context) };
            dataObject.SetBulkData(tag, (int)VRStringUtil.pmsVR.PmsVrPixelMatic, unknown, values);
        }


        /// <summary>
        /// Builds IDataAttribute, initialised with tag, PMSRepresentation and DICOMRepresentation using broker context
        /// </summary>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="pmsRepresentation">
        /// The attribute's PMSRepresentation, which represents the content. 
        /// </param>
        /// <param name="dicomRepresentation">
        /// The attribute's DICOMRepresentation. 
        /// </param>
        /// <param name="objectType">
        /// The object's location in the dictionary. 
        /// </param>
        /// <param name="dataDictionary">
        /// The dictionary. 
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created data attribute.
        /// </returns>
        public static IDataAttribute CreateDataAttribute(uint tag, int pmsRepresentation, int dicomRepresentation, string objectType, IDataDictionary dataDictionary, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            if ((objectType != null) && (objectType.Length == 0))
            {
                objectType = null;
            }
            // checks the provided arguments
            if (!VRStringUtil.IsValidPmsvR(pmsRepresentation, false))
            {
                // VR checks run before the dictionary is consulted, so an illegal VR fails even
                // without a dictionary.
                throw new FailException(illegalPmsVr + VRStringUtil.PmsVrString(pmsRepresentation));
            }

            if (!VRStringUtil.IsValidDicomVr(dicomRepresentation, false))
            {
                throw new FailException(illegalDicomVr + VRStringUtil.DicomVrString(dicomRepresentation));
            }
            // checks the dictionary

            IDataAttributeDefinition attributeDefinition;
            // foreign means that any object type dependent checks are skipped
            if (dataDictionary != null)
            {
                // "FOREIGN", compared without case, and a null type skip the object-type check.
                // Any other type must be a top-level type of the dictionary, or a nested type of a
                // dictionary that implements IGetNestedObjectTypeDefinition.
                if ((objectType != "FOREIGN") && (objectType != null) &&
                    (string.Compare(objectType, "FOREIGN", true) != 0) &&
                    (!dataDictionary.HasObjectTypeDefinition(objectType)))
                {
                    if (!(dataDictionary is IGetNestedObjectTypeDefinition) || !(dataDictionary as IGetNestedObjectTypeDefinition).HasNestedObjectTypeDefinition(objectType))
                    {
                        throw new FailException(objectTypeMessage + objectType + unknownMessage);
                    }
                }

                attributeDefinition = dataDictionary.GetAttributeDefinition(tag);

                if (attributeDefinition == null)
                {
                    // An unknown tag is only logged; the attribute is still created, without
                    // dictionary data.
                    Log.LogInfo(LogEvent.daiutil, tagMessage + tag + unknownMessage);
                }
                else
                {
                    // Comparing the VRs is only for logging, so it runs only when the log event is
                    // on. Reading the representation of a definition can throw
                    // NotPresentException, which is ignored here.
                    if (LogEvent.daiutil.isOn)
                    {
                        try
                        {
                            if (VRStringUtil.ConflictingPmsVR(pmsRepresentation, attributeDefinition.Representation))
                            {
                                Log.LogInfo(LogEvent.daiutil, "PMS representation of attribute definition " + attributeDefinition.Name + " is unequal " + pmsRepresentation);
                            }

                            if (VRStringUtil.ConflictingDicomVR(dicomRepresentation, attributeDefinition.DICOMRepresentation))
                            {
                                Log.LogInfo(LogEvent.daiutil, "DICOM representation of attribute definition " + attributeDefinition.Name + " is unequal " + dicomRepresentation);
                            }
                        }
                        catch (NotPresentException)
                        {
                        }
                    }
                }
            }



            IDataAttribute attribute;
            try
            {
                attribute = CreateIDataAttribute(context);
            }
            // because the not present warnings are filtered, this exception may be introduced for test purposes only
            catch (BrokerObjectCreationException e)
            {
                Log.LogStackTrace(LogEvent.daiutil, e);
                // A failed creation gives null instead of an exception. Callers must check the
                // result.
                return null;
            }

            // The attribute takes its definition from the dictionary only when the tag is defined
            // there; otherwise it holds just the tag.
            if ((dataDictionary != null) && dataDictionary.HasAttributeDefinition(tag))
            {
                (attribute as IPkgDataAttribute).Init(tag, dataDictionary);
            }
            else
            {
                attribute.Init(tag);
            }

            // -1 for either VR leaves the value that Init set. Any other value overrides the
            // dictionary's representation, even when the two conflict.
            if (pmsRepresentation != unknown)
            {
                (attribute as IPkgDataAttribute).PMSRepresentation = pmsRepresentation;
            }

            // do not check this field |  in all cases (see pixelmatic)
            if (dicomRepresentation != unknown)
            {
                (attribute as IPkgDataAttribute).DICOMRepresentation = dicomRepresentation;
            }

            return attribute;

        }

        /// <summary>
        /// Builds IDataAttribute, initialised with tag, PMSRepresentation and DICOMRepresentation using context
        /// </summary>
        /// <param name="tag">
        /// The attribute's tag.
        /// </param>
        /// <param name="pmsRepresentation">
        /// The attribute's PMSRepresentation, which represents the content. 
        /// </param>
        /// <param name="dicomRepresentation">
        /// The attribute's DICOMRepresentation. 
        /// </param>
        /// <param name="objectType">
        /// The object's location in the dictionary. 
        /// </param>
        /// <param name="dataDictionary">
        /// The dictionary. 
        /// </param>
        /// <param name="brokerContext">
        /// The context to be used to reate the object.
        /// </param>
        /// <returns>
        /// Reference to created data attribute.
        /// </returns>
        public static IDataAttribute CreateDataAttribute(uint tag, int pmsRepresentation, int dicomRepresentation, string objectType, IDataDictionary dataDictionary, string brokerContext)
        {
            Broker context = CreateBroker(brokerContext);
            return CreateDataAttribute(tag, pmsRepresentation, dicomRepresentation, objectType, dataDictionary, context);
        }

        /// <summary>
        /// construct IString, initialised with given string, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to initialization the attribute .
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IString.
        /// </returns>
        public static IString CreateIString(string val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IString attr = CreateIString(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IInt16, initialised with given int16, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.      
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IInt16.
        /// </returns>
        public static IInt16 CreateIInt16(Int16 val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IInt16 attr = CreateIInt16(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IUInt16, initialised with given uint16, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.      
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IUInt16.
        /// </returns>
        public static IUInt16 CreateIUInt16(UInt16 val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IUInt16 attr = CreateIUInt16(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IInt32, initialised with given integer, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IInt32.
        /// </returns>
        public static IInt32 CreateIInt32(int val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IInt32 attr = CreateIInt32(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IUInt32, initialised with given uint32, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.      
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IUInt32.
        /// </returns>
        public static IUInt32 CreateIUInt32(UInt32 val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IUInt32 attr = CreateIUInt32(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IInt64, initialised with given int64, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IInt64.
        /// </returns>
        public static IInt64 CreateIInt64(Int64 val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IInt64 attr = CreateIInt64(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct ISingle, initialised with given float, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created ISingle.
        /// </returns>
        public static ISingle CreateISingle(float val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            ISingle attr = CreateISingle(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IDouble, initialised with given double, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IDouble.
        /// </returns>
        public static IDouble CreateIDouble(double val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IDouble attr = CreateIDouble(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IDataROID, initialised with given string, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IDataROID.
        /// </returns>
        public static IDataROID CreateIDataROID(string val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            IDataROID attr = CreateIDataROID(context);
            attr.Value = val;
            return attr;
        }

        /// <summary>
        /// construct IBulkDataMemory, initialised with given bytes, using contextBroker.
        /// </summary>
        /// <param name="val">
        /// The value to be set.       
        /// </param>
        /// <param name="context">
        /// The IBrokerContext.
        /// </param>
        /// <returns>
        /// Reference to created IBulkData.
        /// </returns>
        public static IBulkData CreateIBulkData(byte[] val, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            // The created bulk data is used through IBulkDataMemory to take the bytes.
            IBulkData attr = CreateIBulkData(context);
            (attr as IBulkDataMemory).Init(val);
            return attr;
        }
        /// <summary>
        /// creates and assigns an attribute value of so-called empty 
        /// by using the data dictionary and the tag
        /// </summary>
        /// <param name="pmsRepresentation">
        /// representation used to generate an empty data attribute
        /// </param>
        /// <param name="tag">
        /// tag for the creation of an empty data attribute
        /// </param>
        /// <param name="objectType">
        /// object type for the validity check of the data attribute
        /// </param>
        /// <param name="copyDataDictionary">
        /// dictionary used to check if the attribute is defined in the data dictionary
        /// </param>
        /// <param name="context">
        /// passes context of the broker which creates an object of IDataAttributeValue implementation class
        /// </param>
        /// <returns>
        /// data attribute value being created
        /// </returns>
        /// <remarks>
        /// Exceptions:
        /// <exception cref="FundamentalException">
        /// Notification of errors concerning the configuration, programming 
        /// or environment which are an inherent part of the implemented product and so beyond the responsibility
        /// of the product itself; and the operation can not be completed.
        /// </exception>
        /// </remarks>
        public static IDataAttributeValue CreateDataAttributeValue(int pmsRepresentation, uint tag, string objectType, IDataDictionary copyDataDictionary, Broker context)
        {
            if (context == null)
            {
                context = defaultContext;
            }
            if (objectType != null && objectType.Length == 0)
            {
                objectType = null;
            }
            // first perform the validation using the more complex method
            if (!VRStringUtil.IsValidPmsvR(pmsRepresentation, false))
            {
                throw new FailException(illegalPmsVr + VRStringUtil.PmsVrString(pmsRepresentation));
            }

            IDataDictionary dataDict = copyDataDictionary;
            IDataAttributeDefinition attributeDefinition;
            // foreign means that any object type dependent checks are skipped
            if (dataDict != null)
            {
                // Same object-type rule as CreateDataAttribute: "FOREIGN" in any case, or null,
                // skips the check.
                if ((objectType != "FOREIGN") && (objectType != null) &&
                    (string.Compare(objectType, "FOREIGN", true, CultureInfo.InvariantCulture) != 0) &&
                    (!dataDict.HasObjectTypeDefinition(objectType)))
                {
                    if (!(dataDict is IGetNestedObjectTypeDefinition) || !(dataDict as IGetNestedObjectTypeDefinition).HasNestedObjectTypeDefinition(objectType))
                    {
                        throw new FailException(objectTypeMessage + objectType + unknownMessage);
                    }
                }

                attributeDefinition = dataDict.GetAttributeDefinition(tag);

                if (attributeDefinition == null)
                {
                    Log.LogInfo(LogEvent.daiutil, tagMessage + tag + unknownMessage);
                }
                else
                {
                    if (LogEvent.daiutil.isOn)
                    {
                        try
                        {
                            if (VRStringUtil.ConflictingPmsVR(pmsRepresentation, attributeDefinition.Representation))
                            {
                                Log.LogInfo(LogEvent.daiutil, "PMS representation of attribute definition " + attributeDefinition.Name + " is unequal " + pmsRepresentation);
                            }
                        }
                        catch (NotPresentException)
                        {
                        }
                    }
                }
            }

            // Unlike CreateDataAttribute, -1 is rejected here, because a value cannot be created
            // without a concrete representation.
            if (pmsRepresentation == unknown)
            {
                throw new FailException(illegalPmsVr + VRStringUtil.PmsVrString(pmsRepresentation));
            }

            IDataAttributeValue attribute = null;
            try
            {
                attribute = CreateIDataAttributeValue(pmsRepresentation, context);
            }
            // because the not present warnings are filtered, this exception may be introduced for test purposes only
            catch (BrokerObjectCreationException e)
            {
                // Creation failures, including a VR that CreateIDataAttributeValue does not
                // support, are logged and produce a null result.
                Log.LogStackTrace(LogEvent.daiutil, e);
            }

            return attribute;

        }

        /// <summary>
        /// creates and assigns an attribute value of so-called empty 
        /// by using the data dictionary and the tag
        /// </summary>
        /// <param name="pmsRepresentation">
        /// representation used to generate an empty data attribute
        /// </param>
        /// <param name="tag">
        /// tag for the creation of an empty data attribute
        /// </param>
        /// <param name="objectType">
        /// object type for the validity check of the data attribute
        /// </param>
        /// <param name="copyDataDictionary">
        /// dictionary used to check if the attribute is defined in the data dictionary
        /// </param>
        /// <param name="brokerContext">
        /// passes context of the broker which creates an object of IDataAttributeValue implementation class 
        /// </param>
        /// <returns>
        /// data attribute value being created
        /// </returns>
        public static IDataAttributeValue CreateDataAttributeValue(int pmsRepresentation, uint tag, string objectType, IDataDictionary copyDataDictionary, string brokerContext)
        {
            return CreateDataAttributeValue(pmsRepresentation, tag, objectType, copyDataDictionary, CreateBroker(brokerContext));
        }

        #region Parsing


        /// <summary>
        /// Parses the provided string for a IStringArray, whereby the string is ended with {n} representing the number
        /// of values in the array. Any other decimal data at this place will not be accepted and the string will
        /// be used as an delimiter separated array.
        /// </summary>
        /// <returns>
        /// Array of resulting values.
        /// </returns>
        /// <param name="val">
        /// The string containing the separate items.
        /// </param>
        /// <param name="delim">
        /// The used delimiter (null, empty or blank space to skip splitting.)
        /// </param>
        public static string[] StringToStringArray(string val, string delim)
        {
            // no further validations at the moment
            if (val == null || val.Length == 0)
            {
                return new string[0];
            }

            // validates if at the end of the val there is an array repeater
            // an array repeater is a decimal value with an leading { and a closing }
            int arrayIterator = -1;
            // A repeater is looked for only when the string ends with '}'. Leading digits, with
            // spaces allowed between them, followed by '{' give the count. For "3{a, b}" the count
            // is 3 and the list is "a, b".
            if (val[val.Length - 1] == '}')
            {
                // extracts the optional decimal
                StringBuilder optional = new StringBuilder();
                int length = val.Length;
                for (int pos = 0; pos < length; pos++)
                {
                    char c = val[pos];
                    if (c == '{')
                    {
                        // Text that does not start with digits before '{', such as "{a}", is not a
                        // repeater. The whole string, braces included, is then split as it is.
                        if (optional.Length == 0)
                        {
                            break;
                        }
                        try
                        {
                            arrayIterator = int.Parse(optional.ToString(), CultureInfo.InvariantCulture);
                        }
                        catch (FormatException)
                        {
                            break;
                        }
                        // removes the enclosing brackets
                        val = val.Substring(pos + 1);
                        if (val.Length > 1)
                        {
                            val = val.Substring(0, val.Length - 1);
                        }
                        else
                        {
                            val = "";
                        }

                        break;
                    }


                    if (Char.IsDigit(c))
                    {
                        optional.Append(c);
                    }
                    else if (Char.GetUnicodeCategory(c) != UnicodeCategory.SpaceSeparator)
                    {
                        // Any other character before the '{' also cancels the repeater, for
                        // example "x3{a}".
                        break;
                    }
                }
            }

            // iterates the value arrays
            OrderedCollection oc = new OrderedCollection();
            int delimLength = 0;
            if (delim != null)
            {
                delimLength = delim.Length;
            }
            // Starting at minus the delimiter length makes the first item begin at index 0. For
            // "a, b" and ", " this gives "a" and then "b", which the call after the loop adds.
            int lastDelim = -delimLength;
            int pos1 = -1;
            try
            {
                // A null delimiter makes IndexOf throw ArgumentNullException, which is caught, so
                // the whole string becomes a single entry.
                pos1 = val.IndexOf(delim);
            }
            catch (System.ArgumentNullException)
            {
                pos1 = -1;
            }

            while (pos1 >= 0)
            {
                oc.Add(val.Substring((lastDelim + delimLength), (pos1 - (lastDelim + delimLength))));
                lastDelim = pos1;
                try
                {
                    pos1 = val.IndexOf(delim, (lastDelim + 1));
                }
                catch (System.ArgumentNullException)
                {
                    pos1 = -1;
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    pos1 = -1;
                }
            }

            // The text after the last delimiter is always added, so "a, " ends with an empty entry
            // and any non-empty string yields at least one entry.
            oc.Add(val.Substring((lastDelim + delimLength), (val.Length - (lastDelim + delimLength))));

            // determines the number of entries
            int numItems = oc.Count;
            // The repeater can only enlarge the array. The missing entries stay null, so "4{a, b}"
            // gives {a, b, null, null}, while "1{a, b}" still gives two entries.
            if (arrayIterator > numItems)
            {
                numItems = arrayIterator;
            }

            string[] values = new string[numItems];
            for (int i = 0; i < oc.Count; i++)
            {
                values[i] = (string)oc[i];
            }

            return values;
        }

        #endregion

        #region Modification

        /// <summary>
        /// Gets the modifyable data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="dataDict">The data dict.</param>
        /// <param name="brokerContext">The broker context.</param>
        /// <returns>A data object that supports write access, or null.</returns>
        public static IDataObject GetModifyableDataObject(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            if (dataObject == null)
            {
                return null;
            }

            bool isDotnetWrapper = dataObject is IDotnetWrapper;
            // Wrapped objects are always copied through their read access, even when they also
            // offer write access.
            if (isDotnetWrapper)
            {
                // copy via ReadAccess
                dataObject = CopyDataObjectViaReadAccess(dataObject, dataDict, brokerContext);
            }
            else
            {
                // An object that already offers write access is returned as the same instance, so
                // changes go to the original. Only objects without write access get a shallow
                // copy.
                bool isWriteAccess = dataObject is IDataObjectWriteAccess;
                if (!isWriteAccess)
                {
                    dataObject = ShallowCopyDataObject(dataObject, dataDict, brokerContext);
                }
            }

            return dataObject;
        }

        #endregion


        /// <summary>
        /// Creates a copy of a dataObject solely by using the ReadAccess using the broker context.
        /// </summary>
        /// <param name="dataObject">
        /// dataObject to be copied.
        /// </param>
        /// <param name="dataDict">
        /// dictionary to be used. If null is given, the dictionary of the original object is used.
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject.
        /// </returns>
        public static IDataObject CopyDataObjectViaReadAccess(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            return Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyDataObjectViaReadAccess(dataObject, dataDict, brokerContext);
        }

        /// <summary>
        /// Creates a copy of a dataObject using the data dictionary, represented by the PIIM [DICOM: Patient Information Instance Module] model.
        /// </summary>
        /// <param name="dataObject">
        /// dataObject to be copied.
        /// </param>
        /// <param name="dataDict">
        /// dictionary to be used. If null is given, the dictionary of the original object is used.
        /// </param>
        /// <param name="dataObjectFactory">
        /// factory to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject.
        /// </returns>
        public static IDataObject CopyDataObjectViaFactory(IDataObject dataObject, IDataDictionary dataDict, IDataObjectFactory dataObjectFactory)
        {
            return Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyDataObjectViaFactory(dataObject, dataDict, dataObjectFactory);
        }

        /// <summary>
        /// Creates a shallow copy of a data object via the factory.
        /// </summary>
        /// <param name="dataObject">
        /// dataObject to be copied.
        /// </param>
        /// <param name="dataObjectFactory">
        /// factory to be used for object or instance creation.
        /// </param>
        /// <returns>
        /// An instance implementing IDataObject.
        /// </returns>
        public static IDataObject ShallowCopyDataObjectViaFactory(IDataObject dataObject, IDataObjectFactory dataObjectFactory)
        {
            // assert is through MoveAllAttributes

            if (dataObjectFactory == null)
            {
                // Without a factory the copy falls back to the default context. That path also
                // returns null for a null object.
                return ShallowCopyDataObject(dataObject, null, null);
            }

            if (dataObject == null)
            {
                return null;
            }

            // The factory creates the copy from the type of the original, with "FOREIGN" used when
            // the original has no type. A failure there is logged and gives null.
            IDataObject copy = CreateDataObjectViaFactory(dataObject, dataObjectFactory);

            if (copy == null)
            {
                return null;
            }

            // sets the type and the dictionary since the init command is not applied here
            SetDataDictionary(dataObject, copy, null);


            // The factory has already initialized the copy, so only the dictionary, the attributes
            // and the ROID are carried over.
            DAIUpdateUtil.MoveAllAttributes(dataObject, copy, false);

            // copies the roid
            CopyROID(dataObject, copy);

            return copy;
        }

        /// <summary>
        /// Inits the data object copy.
        /// </summary>
        /// <param name="originalDataObject">The original data object.</param>
        /// <param name="dataDict">The data dict.</param>
        /// <param name="brokerContext">The broker context.</param>
        /// <returns>The initialized copy, or null.</returns>
        private static IDataObject InitDataObjectCopy(IDataObject originalDataObject, IDataDictionary dataDict, string brokerContext)
        {
            // assert is done in IIDataObjectViewer

            if (originalDataObject == null)
            {
                return null;
            }

            // the factory to be used is determined on the basis of the broker context of original data object (data factory interface)
            IDataObject copy = CreateDataObject(originalDataObject, brokerContext);

            if (copy == null)
            {
                return null;
            }

            // The dictionary passed in wins; otherwise the original's own dictionary is used, and
            // otherwise the PIIM dictionary. The ROID is carried over only from a persistent
            // original to a copy that accepts one.
            IDataDictionary dataDictionary = GetDataDictionary(originalDataObject, dataDict);

            // sets the type and the dictionary
            if (copy is ISetDictionary)
            {
                (copy as ISetDictionary).Dictionary = dataDictionary;
            }

            // copies the roid
            CopyROID(originalDataObject, copy);

            return copy;
        }

        /// <summary>
        /// Creates the data object.
        /// </summary>
        /// <param name="originalDataObject">The original data object.</param>
        /// <param name="brokerContext">The broker context.</param>
        /// <returns>The new data object, or null.</returns>
        private static IDataObject CreateDataObject(IDataObject originalDataObject, string brokerContext)
        {
            if (originalDataObject == null)
            {
                return null;
            }

            Broker source = CreateBroker(brokerContext);

            // the factory to be used is determined on the basis of the broker context of original data object (data factory interface)
            return CreateDataObject(originalDataObject, source);
        }

        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>The object type.</returns>
        private static string GetObjectType(IDataObject dataObject, string objectType)
        {
            if (objectType != null)
            {
                return objectType;
            }

            string type = dataObject.Type;

            if (type == null)
            {
                // A missing type becomes "FOREIGN", the same token that makes the creation methods
                // skip object-type checks.
                type = "FOREIGN";
            }

            return type;
        }

        /// <summary>
        /// Creates the broker context.
        /// </summary>
        /// <param name="brokerContext">The broker context.</param>
        /// <returns>The broker for the context.</returns>
        private static Broker CreateBroker(string brokerContext)
        {
            Broker source = defaultContext;
            // Null and "DEFAULT" both return the cached default context. The reference comparison
            // is only a fast path for the literal; Equals covers equal strings. Any other name is
            // looked up on each call.
            if ((brokerContext != null) && (!ReferenceEquals(brokerContext, "DEFAULT")) && (!brokerContext.Equals("DEFAULT")))
            {
                source = Broker.GetBroker(brokerContext);
            }
            return source;
        }

        /// <summary>
        /// Creates the data object.
        /// </summary>
        /// <param name="originalDataObject">The original data object.</param>
        /// <param name="broker">The broker.</param>
        /// <returns>The new data object, or null.</returns>
        private static IDataObject CreateDataObject(IDataObject originalDataObject, Broker broker)
        {
            if (originalDataObject == null)
            {
                return null;
            }

            // use most distinct type as possible
            // this prevents information loss when the source is IPersistentDataObject and this is casted to IDataObject
            IDataObject result;

            // The most specific kind is tested first. An object that is both
            // IHierarchicalDataObjectModify and IHierarchicalDataObject gets the Modify kind, and
            // a persistent object stays persistent.
            if (originalDataObject is IPersistentDataObject)
            {
                result = CreateIPersistentDataObject(broker);
            }
            else if (originalDataObject is IHierarchicalDataObjectModify)
            {
                result = CreateIHierarchicalDataObjectModify(broker);
            }
            else if (originalDataObject is IHierarchicalDataObject)
            {
                result = CreateIHierarchicalDataObject(broker);
            }
            else
            {
                result = CreateIDataObject(broker);
            }

            return result;
        }

        /// <summary>
        /// Copies the roid.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="copy">The copy.</param>
        private static void CopyROID(IDataObject original, IDataObject copy)
        {
            // copies the roid
            if ((original is IPersistentDataObject) && copy is IPersistentDataObjectInit)
            {
                (copy as IPersistentDataObjectInit).ROID = (original as IPersistentDataObject).ROID;
            }
        }

        /// <summary>
        /// Creates the data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="dataObjectFactory">The data object factory.</param>
        /// <returns>The new data object, or null on error.</returns>
        private static IDataObject CreateDataObjectViaFactory(IDataObject dataObject, IDataObjectFactory dataObjectFactory)
        {
            IDataObject copy;
            try
            {
                string type = GetObjectType(dataObject, null);
                copy = dataObjectFactory.CreateDataObject(type);
            }
            catch (Exception e)
            {
                Log.LogWarning(LogEvent.daiutil, "Error creating DataObject", e);
                return null;
            }
            return copy;
        }

        /// <summary>
        /// Gets the data dictionary.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="dataDict">The data dict.</param>
        /// <returns>The data dictionary, or null on error.</returns>
        private static IDataDictionary GetDataDictionary(IDataObject dataObject, IDataDictionary dataDict)
        {
            IDataDictionary dataDictionary = null;
            try
            {
                if (dataDict != null)
                {
                    dataDictionary = dataDict;
                }
                else if (dataObject is IGetDataDictionary)
                {
                    dataDictionary = (dataObject as IGetDataDictionary).Dictionary;
                }

                if (dataDictionary == null)
                {
                    // The PIIM dictionary is the last fallback, so the result is null only when an
                    // exception occurred.
                    dataDictionary = DAIDictionaryUtil.PIIMDictionary;
                }
            }
            catch (Exception e)
            {
                Log.LogInfo(LogEvent.daiutil, "Error getting dictionary", e);
                // Any exception while reading the dictionary is logged and gives null.
                // SetDataDictionary then assigns that null to the copy.
                return null;
            }
            return dataDictionary;
        }

        /// <summary>
        /// Sets the data dictionary.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="copy">The copy.</param>
        /// <param name="dataDict">The data dict.</param>
        private static void SetDataDictionary(IDataObject dataObject, IDataObject copy, IDataDictionary dataDict)
        {
            try
            {
                IDataDictionary dataDictionary = GetDataDictionary(dataObject, dataDict);

                if (copy is ISetDictionary)
                {
                    (copy as ISetDictionary).Dictionary = dataDictionary;
                }
            }
            catch (Exception e)
            {
                Log.LogInfo(LogEvent.daiutil, "Error getting dictionary", e);
            }
        }

        /// <summary>
        /// Copies the attributes by using the read access of an data object to a new data object using the write access of the new data object.
        /// (This method is no shallow copy but rather a deep copy of the semantic content).
        /// </summary>
        /// <param name="readAccess">
        /// read access of the data object from which the attributes are copied.
        /// </param>
        /// <param name="writeAccess">
        /// write access of the data object to which the attributes are copied.
        /// </param>
        /// <param name="modify">
        /// modify aspect of the to object to be able to set the representation information.
        /// </param>
        /// <param name="tags">
        /// array of tags detailing the attributes that are copied.
        /// </param>
        /// <param name="dataDictionary">
        /// data dictionary of the external copy operation - this should not be the data dictionary of the read access (leads to implementation of IDataObjectFrozen interface)!
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for the creation of new attributes/values.
        /// </param>
        public static void CopyAttributesViaReadAccess(
            IDataObjectReadAccess readAccess,
            IDataObjectWriteAccess writeAccess,
            IDataObjectAttributeModify modify,
            uint[] tags,
            IDataDictionary dataDictionary,
            string brokerContext)
        {
            Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyAttributesViaReadAccess(readAccess, writeAccess, modify, tags, dataDictionary, brokerContext);
        }

        /// <summary>
        /// Copies the data object attribute.
        /// </summary>
        /// <param name="fromDataObject">
        /// Reference to the source data object.
        /// </param>
        /// <param name="tag">
        /// attribute tag to be copied.
        /// </param>
        /// <param name="pmsVR">
        /// PMS value representation.
        /// </param>
        /// <param name="dicomVR">
        /// DICOM value representation.
        /// </param>
        /// <param name="toDataObject">
        /// Reference to the target data object.
        /// </param>
        /// <param name="modify">
        /// modifier to set the representation of the target.
        /// </param>
        /// <param name="dataDictionary">
        /// data dictionary to be used.
        /// </param>
        /// <param name="brokerContext">
        /// context to be used for object and attribute creation.
        /// </param>
        public static void CopyDataObjectAttribute(
            IDataObjectReadAccess fromDataObject,
            uint tag,
            int pmsVR, int dicomVR,
            IDataObjectWriteAccess toDataObject,
            IDataObjectAttributeModify modify,
            IDataDictionary dataDictionary,
            string brokerContext)
        {
            // Both accessors are cast to IDataObject, so each must also implement that interface,
            // or the cast throws InvalidCastException.
            Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyDataObjectAttribute((IDataObject)fromDataObject, tag, pmsVR, dicomVR, (IDataObject)toDataObject, modify, dataDictionary, brokerContext);
        }

        /// <summary>
        /// Only valid if the write accessor is an IDataObjectFrozen
        /// </summary>
        /// <param name="fromObject">The source data object.</param>
        /// <param name="toObject">The target data object.</param>
        /// <param name="tag">The attribute tag to be copied.</param>
        public static void CopyAttribute(IDataObjectReadAccess fromObject, IDataObjectWriteAccess toObject,
            uint tag)
        {
            int pmsVR;
            int dicomVR;
            IDataObjectAttributeModify modify = toObject as IDataObjectAttributeModify;

            // tries to get the the information from the stored representation
            var attribute = DataObjectToolkit.GetStoredVRInformation((IDataObject)fromObject, tag, out dicomVR, out pmsVR);

            // Only a stored attribute that carries a value is set directly, with its own stored
            // representations and without a dictionary. Otherwise the copy is handed to
            // DataObjectToolkit.
            if (attribute == null || attribute.Value == null)
            {
                CopyAttribute(fromObject, tag, dicomVR, pmsVR, toObject, modify);
            }
            else
            {
                // sets the attribute value
                
                // dictionary is not provided - thus tag not tested
                
                SetAttribute(toObject, tag, attribute.PMSRepresentation /* pmsVR */, attribute.DICOMRepresentation /* dicomVR */, attribute.Value, null /* dataObjectFactory */, null /* dataDictionary */);
                
            }
        }



        /// <summary>
        /// Copies one attribute with explicitly given VRs through DataObjectToolkit. Both accessors
        /// are cast to IDataObject, so each must also implement that interface, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public static void CopyAttribute(IDataObjectReadAccess fromDataObject, uint tag, int pmsVR, int dicomVR, IDataObjectWriteAccess toDataObject, IDataObjectAttributeModify modify)
        { 
            Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit.CopyAttribute((IDataObject)fromDataObject, tag, pmsVR, dicomVR, (IDataObject)toDataObject, modify);
        }
    }

}
