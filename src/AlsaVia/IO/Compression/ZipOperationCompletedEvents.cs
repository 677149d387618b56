namespace AlsaVia.IO.Compression
{
    using System;
    using System.ComponentModel;
    using System.Security.Permissions;

    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipAddCompletedEventHandler(object sender, ZipAddCompletedEventArgs e);


    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipExtractCompletedEventHandler(object sender, ZipExtractCompletedEventArgs e);


    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipDeleteCompletedEventHandler(object sender, ZipDeleteCompletedEventArgs e);


    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipSaveCompletedEventHandler(object sender, ZipSaveCompletedEventArgs e);


    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipMoveCompletedEventHandler(object sender, ZipMoveCompletedEventArgs e);


    /// <summary>
    /// Exposes an event handler that provides information when an asynchronous operation has completed.
    /// </summary>
    public delegate void ZipGetItemsCompletedEventHandler(object sender, ZipGetItemsCompletedEventArgs e);



    /// <summary>
    /// Provides information about a completed asynchronous archive operation, such as an exception raised during the operation or cancellation.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public abstract class ZipOperationCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// This is kept even if the operation failed or was canceled, but the Result getter hides
        /// it in those cases.
        /// </summary>
        private ArchiveOperationResult _result;




        /// <summary>
        /// Gets the outcome of an asynchronous archive operation.
        /// </summary>
        public ArchiveOperationResult Result
        {
            get
            {
                // Follows the AsyncCompletedEventArgs pattern. If the operation was canceled this
                // throws InvalidOperationException, and if it failed it throws
                // TargetInvocationException wrapping Error. Callers should check Cancelled and
                // Error first.
                base.RaiseExceptionIfNecessary();
                return _result;
            }
        }


        internal ZipOperationCompletedEventArgs(ArchiveOperationResult result, Exception error, bool canceled)
            : base(error, canceled, null)
        {
            // The base UserState is always null, because no caller token is passed through these
            // args.
            _result = result;
        }
    }



    /// <summary>
    /// Provides information about the completion of an asynchronous <see cref="ZipArchive.AddAsync(string,string)">add operation</see>.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipAddCompletedEventArgs : ZipOperationCompletedEventArgs
    {
        /// <summary>
        /// No extra data; the operation type is given by the class itself.
        /// </summary>
        internal ZipAddCompletedEventArgs(ArchiveOperationResult result, Exception error, bool canceled)
            : base(result, error, canceled)
        {}
    }



    /// <summary>
    /// Provides information about the completion of an asynchronous <see cref="ZipArchive.ExtractAsync(string,string)">extract operation</see>.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipExtractCompletedEventArgs : ZipOperationCompletedEventArgs
    {
        internal ZipExtractCompletedEventArgs(ArchiveOperationResult result, Exception error, bool canceled)
            : base(result, error, canceled)
        {}
    }



    /// <summary>
    /// Provides information about the completion of an asynchronous <see cref="ZipArchive.DeleteAsync()">delete operation</see>.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipDeleteCompletedEventArgs : ZipOperationCompletedEventArgs
    {
        internal ZipDeleteCompletedEventArgs(ArchiveOperationResult result, Exception error, bool canceled)
            : base(result, error, canceled)
        {}
    }




    /// <summary>
    /// Provides information about an asynchronous <see cref="ZipArchive.SaveAs(string)">save-as operation</see>.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipSaveCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Save reports no ArchiveOperationResult, so only Error and Cancelled carry the outcome.
        /// </summary>
        internal ZipSaveCompletedEventArgs(Exception error, bool canceled)
            : base(error, canceled, null)
        {}
    }



    /// <summary>
    /// Provides information about the completion of an asynchronous move operation.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipMoveCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Like save, move reports only success, error or cancellation.
        /// </summary>
        internal ZipMoveCompletedEventArgs(Exception error, bool canceled)
            : base(error, canceled, null)
        {}
    }



    /// <summary>
    /// Provides information about the completion of an asynchronous <see cref="ZipArchive.GetItemsAsync(string,InputPatternCollection,ExclusionPatternCollection,bool)">get-items operation</see>.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipGetItemsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private ZipItemCollection _result;




        /// <summary>
        /// Gets the outcome of an asynchronous archive operation.
        /// </summary>
        public ZipItemCollection Result
        {
            get
            {
                // This throws on cancellation or error in the same way as
                // ZipOperationCompletedEventArgs.Result. Check Error and Cancelled before reading.
                base.RaiseExceptionIfNecessary();
                return _result;
            }
        }


        internal ZipGetItemsCompletedEventArgs(ZipItemCollection result, Exception error, bool canceled)
            : base(error, canceled, null)
        {
            // This can be a partial or null collection when Error or Cancelled is set, which is
            // why the getter guards access to it.
            _result = result;
        }
    }
}
