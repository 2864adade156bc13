using System;
using System.Runtime.InteropServices;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// Create COM objects.
    /// </summary>
    public static class ComCreator
    {
        /// <summary>
        /// Reference to the MCS.Com.Fallback.dll.
        /// </summary>
        private static readonly Broker mcsComFallbackBroker;

        /// <summary>
        /// Reference to the IWrapperFactory object.
        /// </summary>
        private static IWrapperGenerator dynamicWrapperRef = null;

        /// <summary>
        /// Reference to the interface of the COM type information deriver. 
        /// </summary>
        private static IRuntimeDerive typeInfoDeriver = null;

        /// <summary>
        /// Statically initialized fields.
        /// </summary>
        static ComCreator()
        {
            // Create the broker
            mcsComFallbackBroker = Broker.GetBroker("MCS_COM_FALLBACK");

            // When COM is disabled, both references stay null, so every creation skips the COM
            // path and only the fallback broker can supply an object.
            if (!SystemConstants.ComDisabled)
            {
                // Any failure while loading or activating either type resets both references, so
                // no partial pair is kept from a thrown exception.
                try
                {
                    // Create the COM type information deriver
                    Type typeInfomationDeriverType = AssemblyUtil.GetType("Zentevik.EvvaVex.Private.Base.Com2Dotnet.Framework.ComUtils");
                    // The types are resolved by name at runtime, so the bridge assembly can be
                    // absent. A null type leaves COM support off, and the wrapper generator is
                    // only looked up once the deriver type resolves.
                    if (typeInfomationDeriverType != null)
                    {
                        typeInfoDeriver = (IRuntimeDerive)Activator.CreateInstance(typeInfomationDeriverType);

                        // Create the wrapper generator
                        Type wrapperType = AssemblyUtil.GetType("Zentevik.EvvaVex.Private.Base.Com2Dotnet.WrapperUtil.WrapperFactory");
                        if (wrapperType != null)
                        {
                            dynamicWrapperRef = (IWrapperGenerator)Activator.CreateInstance(wrapperType);
                        }
                    }
                }
                catch (Exception)
                {
                    // If this failed due to anything, no COM
                    typeInfoDeriver = null;
                    dynamicWrapperRef = null;
                }

                // The stack trace shows which caller triggered static initialization, since this
                // constructor runs on first use of the class.
                if (LogEvent.comCreatorDetails.isOn)
                {
                    Log.LogInfo(LogEvent.comCreatorDetails,
                                "Initialized COM support" +
                                ExceptionHelper.GetStackTraceFromCurrentThread());
                }
            }
        }

        /// <summary>
        /// Creates a new instance of a com class and like a factory returns it.
        ///  <p>
        /// The wrapperTypeHint is a parameter specifying the wrappers that is to be used. For example, if 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_ANY );</code>
        /// is invoked, an ImageService object will be returned, regardless how it was implemented internally.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_NATIVE );</code>
        /// is invoked, an ImageService object who's destructor officially destroys the object 
        /// will be returned ("official" means the objcomp wrapper will call dereference which will call its dtor)
        /// In addition, since it is a native object, you may use SWIG generated code specifically for it.
        /// Furthermore, for <code>WRAPPER_NATIVE</code> you may cast to the equivalently named native interface.
        /// For example, if <code>ComCreator.CreateInstanceViaCom( "service.ImageService", WrapperTypeHints.WRAPPER_NATIVE )</code>
        /// is invoked, the COM object returned may be safely cast to native::service::ImageService.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_EXT_5_APIS )</code> 
        /// is invoked, not only will an ImageService object be returned, but since 
        /// it is a wrapper object, you may use any of the legacy V5-style APIs to operate on it (as if it
        /// were the native object.)
        ///  </p>
        /// </summary>
        /// <param name="classInstantiationId">The COM class to create. e.g. service.DatabaseAgent or eConfigurationManagerClass.</param>
        /// <param name="wrapperTypeHint">Requested type of wrapper. Permissible values are <see cref="WrapperTypeHints"/>.</param>
        /// <returns>COM object</returns>
        public static object CreateInstanceViaCom(string classInstantiationId, string wrapperTypeHint)
        {
            return CreateInstanceViaCOM(classInstantiationId, wrapperTypeHint, true);
        }

        /// <summary>
        /// Creates a new instance of a com class and like a factory returns it.
        ///  <p>
        ///  Forces the COM automation server to run inside the same process space 
        ///  as the caller.  This is usually done to improve performance.  For native 
        ///  COM objects this means using CoCreateInstance to create the object.  For 
        ///  dotnet wrappers this means using the InprocServer32 registry setting to
        ///  create the less efficient but process local Runtime Callable Wrapper.
        ///  </p>
        ///  <p>
        /// The wrapperTypeHint is a parameter specifying the wrappers that is to be used. For example, if 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_ANY );</code>
        /// is invoked, an ImageService object will be returned, regardless how it was implemented internally.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_NATIVE );</code>
        /// is invoked, an ImageService object who's destructor officially destroys the object 
        /// will be returned ("official" means the objcomp wrapper will call dereference which will call its dtor)
        /// In addition, since it is a native object, you may use SWIG generated code specifically for it.
        /// Furthermore, for <code>WRAPPER_NATIVE</code> you may cast to the equivalently named native interface.
        /// For example, if <code>ComCreator.CreateInstanceViaCom( "service.ImageService", WrapperTypeHints.WRAPPER_NATIVE )</code>
        /// is invoked, the COM object returned may be safely cast to native::service::ImageService.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_EXT_5_APIS )</code> 
        /// is invoked, not only will an ImageService object be returned, but since 
        /// it is a wrapper object, you may use any of the legacy V5-style APIs to operate on it (as if it
        /// were the native object.)
        ///  </p>
        /// </summary>
        /// <param name="classInstantiationId">The COM class to create. e.g. service.DatabaseAgent or eConfigurationManagerClass.</param>
        /// <param name="wrapperTypeHint">Requested type of wrapper. Permissible values are <see cref="WrapperTypeHints"/>.</param>
        /// <returns>COM object</returns>
        public static object CreateInstanceViaComInProcess(string classInstantiationId, string wrapperTypeHint)
        {
            return CreateInstanceViaCOM(classInstantiationId, wrapperTypeHint, true);
        }

        /// <summary>
        /// Creates an instance of a com class.
        /// <p>
        ///  Forces the COM server to be executed in different process space.
        /// </p>
        /// </summary>
        /// <param name="classInstantiationId">The COM class to create. e.g. service.DatabaseAgent or eConfigurationManagerClass.</param>
        /// <param name="wrapperTypeHint">Requested type of wrapper. Permissible values are <see cref="WrapperTypeHints"/>.</param>
        /// <returns>COM object</returns>
        public static object CreateInstanceViaComOutOfProcess(string classInstantiationId, string wrapperTypeHint)
        {
            // This is the only public entry that requests out-of-process activation.
            return CreateInstanceViaCOM(classInstantiationId, wrapperTypeHint, false);
        }

        /// <summary>
        /// Creates an instance of a com class.
        /// <p>
        /// The wrapperTypeHint is a parameter specifying the wrappers that is to be used. For example, if 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_ANY );</code>
        /// is invoked, an ImageService object will be returned, regardless how it was implemented internally.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_NATIVE );</code>
        /// is invoked, an ImageService object who's destructor officially destroys the object 
        /// will be returned ("official" means the objcomp wrapper will call dereference which will call its dtor)
        /// In addition, since it is a native object, you may use SWIG generated code specifically for it.
        /// Furthermore, for <code>WRAPPER_NATIVE</code> you may cast to the equivalently named native interface.
        /// For example, if <code>ComCreator.CreateInstanceViaCom( "service.ImageService", WrapperTypeHints.WRAPPER_NATIVE )</code>
        /// is invoked, the COM object returned may be safely cast to native::service::ImageService.
        /// If 
        /// <code>ComCreator.CreateInstanceViaCom( "ImageService", WrapperTypeHints.WRAPPER_EXT_5_APIS )</code> 
        /// is invoked, not only will an ImageService object be returned, but since 
        /// it is a wrapper object, you may use any of the legacy V5-style APIs to operate on it (as if it
        /// were the native object.)
        /// </p>
        /// <p>
        ///  Forces the COM automation server to run inside the same process space 
        ///  as the caller (if so configured in the registry as "inproc") or in 
        ///  a different process (if so configured).
        ///  [This is usually done to improve performance.  For native 
        ///  COM objects this means using CoCreateInstance to create the object.  For 
        ///  dotnet wrappers this means using the InprocServer32 registry setting to
        ///  create the Runtime Callable Wrapper in process or out of process.]
        /// </p>
        /// </summary>
        /// <param name="classInstantiationId">The COM class to create. e.g. service.DatabaseAgent or eConfigurationManagerClass.</param>
        /// <param name="wrapperTypeHint">Requested type of wrapper. Permissible values are <see cref="WrapperTypeHints"/>.</param>
        /// <param name="inProcess">
        ///     Forces the COM server to be executed in the same process space.
        /// </param>
        /// <returns>COM object</returns>
        private static object CreateInstanceViaCOM(string classInstantiationId, string wrapperTypeHint, bool inProcess)
        {
            if (LogEvent.comCreatorDetails.isOn)
            {
                Log.LogInfo(LogEvent.comCreatorDetails,
                            "Try to create " + classInstantiationId);
            }

            // Outcome rules: a created object is returned; a COM failure other than
            // class-not-registered is kept in innerException and skips the fallback; otherwise the
            // fallback broker is tried; a null result at the end always throws FailException.
            object ret = null;
            object externalCOMObject = null;

            // All exceptions are replaced by FailException. Also declare inner exception variable to
            // store the root exception. This will allow for improved exception analysis by the 
            // exception consumer (MCSSelfCheckFactory).
            Exception innerException = null;

            // With no deriver the COM path is skipped and innerException stays null, so the
            // fallback broker is always eligible.
            if (typeInfoDeriver != null)
            {
                try
                {
                    // The factory of wrappers uses the type library information and creates the wrapper.
                    CreateObjectInstance wrapperAccess = 
                        GetPureWrapperFor(classInstantiationId, out externalCOMObject, wrapperTypeHint, inProcess);
                    // A null factory means no COM object or no wrapper was found. ret stays null
                    // and the fallback may be tried.
                    if (wrapperAccess != null)
                    {
                        // Instantiate an instance of the wrapper.
                        ret = wrapperAccess();
                    }
                }
                catch (Exception thrownException)
                {
                    ret = null;
                    innerException = thrownException;

                    // The COM error code is checked on the innermost exception, because the
                    // failure may reach here wrapped in other exceptions.
                    Exception exceptionRoot = thrownException.GetBaseException();
                    if (exceptionRoot is COMException)
                    {
                        COMException comException = (COMException) exceptionRoot;
                        // ErrorCode is a signed int, so it is cast to uint to compare with the hex
                        // literal, which lies above int.MaxValue and would never match the signed
                        // value.
                        uint errorCode = (uint) comException.ErrorCode;
                        // Only this code counts as recoverable. Any other COM error or non-COM
                        // exception stays in innerException, which blocks the fallback and becomes
                        // the inner exception of the thrown FailException.
                        if (errorCode == 0x80040154) // class not registered
                        {
                            innerException = null; // allows the fallback to be tried
                        }
                    }
                }
            }

            // Create the fallback object if needed.
            if (ret == null && innerException == null)
            {
                // Check the fallback using the alias.
                if (mcsComFallbackBroker.HasAlias(classInstantiationId))
                {
                    // Fallback ... this does not throw exception, but will return null when it cannot find it.
                    ret = mcsComFallbackBroker.CreateInstance(classInstantiationId);

                    // This warning is logged even when the fallback returned an object.
                    LogWarning(classInstantiationId, wrapperTypeHint);
                }
            }

            // If it has a decorator, use it!
            try
            {
                // The factory of wrappers uses the interface information and creates the wrapper.
                if (ret != null && externalCOMObject != null)
                {
                    // Set the actual COM object.
                    IDecorator decoratorFirst = ((IDecorator)ret).SetDecoratedObject(externalCOMObject);

                    // It should be noted that the first dcorator is the wrapper of decorators, so when
                    // we set the decorated class no other interface methods are supported. The way 
                    // to get to the decorated class is to get the decoratedClass object,
                    // which is also a decorator.
                    if (decoratorFirst != null)
                    {
                        // In some cases use the new first set decorator
                        ret = decoratorFirst;
                    }

                    // Get the decorated class.
                    object decoratedClass = ((IDecorator)ret).GetDecoratedObject();

                    // The decorated class is a decorator?
                    if (decoratedClass is IDecorator)
                    {
                        // One decorator layer is stripped. When the decorated object is itself a
                        // decorator, the caller gets its inner object instead of the outer
                        // wrapper.
                        ret = ((IDecorator)decoratedClass).GetDecoratedObject();
#pragma warning disable 612,618
                        if (LogEvent.comCreator.isOn)
                        {
                            Log.LogInfo(LogEvent.comCreator,
                                        "wrapper stripped, now showing " +
                                        ret.GetType().FullName);
                        }
#pragma warning restore 612,618
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while wiring or unwrapping decorators discards the object, which
                // then ends in FailException. The inner exception passed on is the one from the
                // COM path, if any, not this one.
                ret = null;
            }

            // FailException always throws, so the logging branch and the return run only for a
            // non-null result.
            if (ret == null)
            {
                // Fail ...
                FailException(classInstantiationId, wrapperTypeHint, innerException);
            }
            else
            {
                if (LogEvent.factory.isOn)
                {
                    StringBuilder logMessage = new StringBuilder("Created ");
                    logMessage.Append(classInstantiationId);
                    logMessage.Append(" Returned instance is [");
                    logMessage.Append(ret.GetType().Name);
                    logMessage.Append(
                        "] From Namespace [");
                    logMessage.Append(ret.GetType().Namespace);
                    logMessage.Append("]");

                    Log.LogInfo(LogEvent.factory, logMessage.ToString());
                }
            }

            return ret;
        }

        /// <summary>
        /// Creates a FailException with information and the exception.
        /// </summary>
        /// <param name="classInstantiationId">COM object class name.</param>
        /// <param name="wrapperTypeHint">Requested wrapper.</param>
        /// <param name="innerException">Inner exception.</param>
        private static void FailException(string classInstantiationId, string wrapperTypeHint, Exception innerException)
        {
            LogWarning(classInstantiationId, wrapperTypeHint);

            // Throw a fail exception.
            StringBuilder error = new StringBuilder();
            error.Append("Factory.CreateInstanceViaCOM failed ");
            error.Append(" CLSID[");
            error.Append(classInstantiationId);
            error.Append("] Wrapper Hint [");
            error.Append(wrapperTypeHint);
            error.Append("]");

            // innerException is null when COM was skipped or reported class-not-registered and no
            // fallback produced an object.
            throw new FailException(error.ToString(), innerException);
        }

        /// <summary>
        /// Gets a COM wrapper by its type information.
        /// </summary>
        /// <param name="classInstantiationId">Creation string.</param>
        /// <param name="externalCOMObject">Reference to store the object (relation from wrapper to real com object).</param>
        /// <param name="wrapperTypeHint">Wrapper type of the object maybe the value of <see cref="WrapperTypeHints"/>.</param>
        /// <param name="inProc">Forces the COM server to be executed in the same process space.</param>
        /// <returns>COM class wrapper.</returns>
        private static CreateObjectInstance GetPureWrapperFor(string classInstantiationId, out object externalCOMObject, string wrapperTypeHint, bool inProc)
        {
            CreateObjectInstance wrapper = null;
            // The out value must be assigned on every path. Null tells the caller that there is no
            // real COM object to decorate.
            externalCOMObject = null;

            if (typeInfoDeriver != null)
            {
                // Get the actual COM object.
                externalCOMObject = typeInfoDeriver.GetDecoratedClassObject(classInstantiationId, inProc);

                // A null COM object gives a null factory with externalCOMObject left null, so the
                // caller skips the decorator wiring.
                if (externalCOMObject == null)
                {
                    // COM object is null, so wrapper is none.
                    LogWarning(classInstantiationId, wrapperTypeHint);
                }
                else
                {
                    // Get the wrapper for the object.
                    wrapper = dynamicWrapperRef.GetWrapperFor(externalCOMObject, wrapperTypeHint);
                }
            }
            else
            {
                // COM object is null, so wrapper is none.
                LogWarning(classInstantiationId, wrapperTypeHint);
            }

            return wrapper;
        }

        /// <summary>
        /// Logs the facility of COM wrapping is missing when it was used.
        /// </summary>
        /// <param name="clsId">COM object class name.</param>
        /// <param name="wrapperHint">Requested wrapper.</param>
        private static void LogWarning(string clsId, string wrapperHint)
        {
            // The message is only built when the event is enabled.
            if (LogEvent.comCreator.isOn)
            {
                StringBuilder msg = new StringBuilder();
                msg.Append("Could not find MIP COM framework. MIP may be deployed ");
                msg.Append("without COM support.");
                msg.Append(" Creation of ");
                msg.Append(clsId);
                msg.Append(" [Wrapper Hint: ");
                msg.Append(wrapperHint);
                msg.Append("] as COM OBJECT failed");
                Log.LogWarning(LogEvent.comCreator, msg.ToString());
            }
        }
    }
}
