/*
 * Base class for package handlers that open and build archive files in the background and report
 * each stage through events. LoadPackage and CreatePackage wrap the caller's path and stream in a
 * PackageOperationEventArgs, raise the start events, then run Load or Create on an FSLib
 * BackgroundWorker; those hand off to the overridable LoadCore and CreateCore. The worker's
 * completion or failure callback sets or clears Exception and raises OperationFinished, then the
 * opened/created or failed event. The stream is disposed when the operation ends: by those
 * callbacks for a load, inside the work itself for a create. Operation, Exception and TargetPath
 * are per-instance state, so overlapping operations on one instance overwrite them. The protected
 * Read helpers decode numbers and strings from the stream for LoadCore overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FSLib.Threading;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件处理器抽象类
    /// </summary>
    public abstract class AbstractFileHandler : BasicInfo
    {
        /// <summary>
        /// 获取默认扩展名
        /// </summary>
        public virtual string DefaultExtension { get { return null; } }

        /// <summary>
        /// 获取当前处理器的支持操作
        /// </summary>
        public virtual OperationType Operation { get; protected set; }

        /// <summary>
        /// 获取一个值指示本处理器支持压缩支持
        /// </summary>
        public virtual bool SupportPack { get { return false; } }

        /// <summary>
        /// 获取一个值指示本处理器支持解压支持。
        /// 默认该属性返回真
        /// </summary>
        public virtual bool SupportUnpack { get { return true; } }

        #region IFileWorker Members
        /// <summary>
        /// 验证文件数据流
        /// </summary>
        /// <param name="stream">文件数据流</param>
        /// <returns>返回真，表示操作通过，返回假，则导致过程被终止，默认实现返回始终为假</returns>
        public virtual bool VerifyFilePath(Stream stream) { stream.Seek(0, SeekOrigin.Begin); return false; }

        /// <summary>
        /// 凡继承本类型的成员，均需先显式调用基类的实现
        /// </summary>
        public virtual void OnConnect() { }

        /// <summary>
        /// 凡继承本类型的成员，均需先显式调用基类的实现
        /// </summary>
        public virtual void OnDisconnect() { }

        /// <summary>
        /// 使用本处理器来打开指定的文件。
        /// 调用当前方法将立即返回，其中"文件打开"事件将被初始化。
        /// 这里的文件是指压缩包文件
        /// </summary>
        /// <param name="path">压缩包文件路径</param>
        /// <param name="stream">已打开的文件数据流</param>
        public virtual void LoadPackage(string path, Stream stream)
        {
            // The args start with a fresh empty Package, which Load gives a temp root before
            // LoadCore runs; the same object goes to PackageOpen, the worker and
            // PackageOpenFailed.
            PackageOperationEventArgs evt = new PackageOperationEventArgs
            {
                Stream = stream, Path = path,
                Type = OperationType.Unpack, Package = new Package()
            };
            // This flag turns on progress reports from the work, which are forwarded below as
            // OperationProgressChanged.
            BackgroundWorker w = new BackgroundWorker { WorkerSupportReportProgress = true };
            w.DoWork += (s, e) => Load(e);
            w.WorkerProgressChanged += (s, e) => OnOperationProgressChanged(e);
            // The stream is disposed and the exception stored before any event fires, so handlers
            // of Error, OperationFinished and PackageOpenFailed, raised in that order, can already
            // read Exception.
            w.WorkFailed += (s, e) => { stream.Dispose(); this.Exception = e.Exception; OnError(); OnOperationFinished(); OnPackageOpenFailed(evt); };
            w.WorkCompleted += (s, e) =>
            {
                // On success the stream is also disposed before the events, so anything LoadCore
                // needs later must already be extracted into the working path.
                stream.Dispose();
                var ea = e.Argument as PackageOperationEventArgs;

                // If the args carry no package, the path and handler stamping is skipped and
                // PackageOpened still fires.
                if (ea.Package != null)
                {
                    ea.Package.Path = ea.Path;
                    // Concrete handlers must also implement IFileHandler, otherwise this cast
                    // throws InvalidCastException inside the completion callback.
                    ea.Package.Handler = (IFileHandler)this;
                }
                // Clearing Exception keeps a failure from an earlier operation on this instance
                // from showing after a success.
                this.Exception = null;
                OnOperationFinished(); OnPackageOpened(ea);
            };
            // Rewinds so LoadCore reads from the first byte even if the caller or VerifyFilePath
            // has already read; the stream must support seeking, or Seek throws before any event
            // is raised.
            stream.Seek(0, SeekOrigin.Begin);
            this.Operation = OperationType.Unpack;
            // PackageOpen and OperationStart fire synchronously on the calling thread, before the
            // work is queued.
            OnPackageOpen(evt);
            OnOperationStart();
            w.RunWorkASync(evt);
        }

        /// <summary>
        /// 加载压缩包
        /// </summary>
        protected virtual void Load(RunworkEventArgs e)
        {
            // Reads back the PackageOperationEventArgs that LoadPackage started the worker with.
            PackageOperationEventArgs evt = e.Argument as PackageOperationEventArgs;
            Stream stream = evt.Stream;
            IPackage package = evt.Package;
            // TempRoot is assigned before LoadCore runs, so overrides can rely on package.TempRoot
            // and workingPath naming the same directory.
            var workingPath = (package.TempRoot = this.GetWorkingPath());
            LoadCore(e, stream, package, workingPath);
        }

        /// <summary>
        /// 执行加载 
        /// </summary>
        /// <param name="stream">要打开的文件数据流</param>
        /// <param name="workingPath">文件包解压缩后保存的临时地址</param>
        protected virtual void LoadCore(RunworkEventArgs e, Stream stream, IPackage package, string workingPath) { }

        /// <summary>
        /// 关闭打开的压缩包文件
        /// </summary>
        public virtual void ClosePackage() { }

        /// <summary>
        /// 创建一个新的文件包，调用当前方法将立即返回，其中"文件创建"事件将被初始化。
        /// 这里的文件是指压缩包文件
        /// </summary>
        /// <param name="path">压缩包文件路径</param>
        /// <param name="stream">已打开的文件数据流，数据流缓冲区起始位置为最开始处</param>
        /// <param name="package">要创建的文件包下辖文件列表及其信息</param>
        public virtual void CreatePackage(string path, Stream stream, IPackage package)
        {
            // Unlike loading, the caller supplies the package whose entries are to be written.
            PackageOperationEventArgs evt = new PackageOperationEventArgs
            {
                Stream = stream,
                Path = path,
                Package = package,
                Type = OperationType.Pack
            };
            BackgroundWorker w = new BackgroundWorker { WorkerSupportReportProgress = true };
            // The finally block closes the stream whether Create returns or throws, and before
            // WorkCompleted or WorkFailed runs.
            w.DoWork += (s, e) => { try { Create(e); } finally { (e.Argument as PackageOperationEventArgs).Stream.Dispose(); } };
            w.WorkerProgressChanged += (s, e) => OnOperationProgressChanged(e);
            // The failure order matches loading: Exception is set first, then Error,
            // OperationFinished and PackageCreateFailed fire.
            w.WorkFailed += (s, e) => { this.Exception = e.Exception; OnError(); OnOperationFinished(); OnPackageCreateFailed(evt); };
            // Completion reports the original evt, and nothing is stamped onto the package here.
            w.WorkCompleted += (s, e) => { this.Exception = null; OnOperationFinished(); OnPackageCreateEnd(evt); };
            // Rewinds so CreateCore writes from position 0; a non-seekable stream throws here.
            stream.Seek(0, SeekOrigin.Begin);
            this.Operation = OperationType.Pack;
            OnPackageCreateBegin(evt);
            OnOperationStart();
            w.RunWorkASync(evt);
        }

        /// <summary>
        /// Passes the package and stream from the worker argument to CreateCore; that stream is the
        /// one the DoWork finally block disposes.
        /// </summary>
        protected virtual void Create(RunworkEventArgs e)
        {
            PackageOperationEventArgs ea = e.Argument as PackageOperationEventArgs;
            CreateCore(e, ea.Package, ea.Stream);
        }

        /// <summary>
        /// The default writes nothing, so a handler that does not override it completes
        /// successfully with an untouched stream.
        /// </summary>
        protected virtual void CreateCore(RunworkEventArgs e, IPackage package, Stream stream) { }

        #endregion

        #region 各类触发事件

        /// <summary>
        /// 操作开始
        /// </summary>
        public event EventHandler OperationStart;
        /// <summary>
        /// 引发 <seealso cref="OperationStart"/> 事件
        /// </summary>
        protected virtual void OnOperationStart()
        {
            // For a load the sequence is PackageOpen, OperationStart, any
            // OperationProgressChanged, OperationFinished, then PackageOpened or
            // PackageOpenFailed; each raiser skips when no handler is attached.
            if (OperationStart != null)
                OperationStart(this, EventArgs.Empty);
        }

        /// <summary>
        /// 操作进度发生变化
        /// </summary>
        public event EventHandler<RunworkEventArgs> OperationProgressChanged;
        /// <summary>
        /// 引发 <seealso cref="OperationProgressChanged"/> 事件
        /// </summary>
        protected virtual void OnOperationProgressChanged(RunworkEventArgs ea)
        {
            if (OperationProgressChanged != null)
                OperationProgressChanged(this, ea);
        }

        /// <summary>
        /// 操作完成
        /// </summary>
        public event EventHandler OperationFinished;
        /// <summary>
        /// 引发 <seealso cref="OperationFinished"/> 事件
        /// </summary>
        protected virtual void OnOperationFinished()
        {
            if (OperationFinished != null)
                OperationFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// 当操作发生严重错误，导致操作终止时发生
        /// </summary>
        public event EventHandler Error;
        /// <summary>
        /// 引发 <seealso cref="Error"/> 事件
        /// </summary>
        protected virtual void OnError()
        {
            if (Error != null)
                Error(this, EventArgs.Empty);
        }

        /// <summary>
        /// 在提取数据前发生
        /// </summary>
        public event EventHandler<DataEventArgs> DataLoad;

        /// <summary>
        /// 引发 <seealso cref="DataLoad"/> 事件
        /// </summary>
        protected virtual void OnDataLoad(DataEventArgs e)
        {
            // OnDataLoad, OnDataLoaded, OnDataWrite and OnDataWrited are not called in this class;
            // they are left for subclasses to raise, and the shared args let handlers change Data
            // or set IsCanceled.
            if (DataLoad != null) DataLoad(this, e);
        }

        /// <summary>
        /// 在提取数据成功后发生
        /// </summary>
        public event EventHandler<DataEventArgs> DataLoaded;
        /// <summary>
        /// 引发 <seealso cref="DataLoaded"/>
        /// </summary>
        protected virtual void OnDataLoaded(DataEventArgs e)
        {
            if (DataLoaded != null) DataLoaded(this, e);
        }

        /// <summary>
        /// 在要写入数据前发生
        /// </summary>
        public event EventHandler<DataEventArgs> DataWrite;
        /// <summary>
        /// 引发 <seealso cref="DataWrite"/>
        /// </summary>
        protected virtual void OnDataWrite(DataEventArgs e)
        {
            if (DataWrite != null) DataWrite(this, e);
        }

        /// <summary>
        /// 当数据写入后发生
        /// </summary>
        public event EventHandler<DataEventArgs> DataWrited;
        /// <summary>
        /// 引发 <seealso cref="DataWrited"/>
        /// </summary>
        protected virtual void OnDataWrited(DataEventArgs e)
        {
            if (DataWrited != null) DataWrited(this, e);
        }

        /// <summary>
        /// 在打开压缩包时发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageOpen;
        /// <summary>
        /// 引发 <seealso cref="PackageOpen"/>
        /// </summary>
        protected virtual void OnPackageOpen(PackageOperationEventArgs e)
        {
            if (PackageOpen != null) PackageOpen(this, e);
        }

        /// <summary>
        /// 当成功加载压缩包后发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageOpened;
        /// <summary>
        /// 引发 <seealso cref="PackageOpened"/> 事件
        /// </summary>
        protected virtual void OnPackageOpened(PackageOperationEventArgs e)
        {
            if (PackageOpened != null) PackageOpened(this, e);
        }

        /// <summary>
        /// 当创建一个压缩包之前发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageCreateBegin;
        /// <summary>
        /// 引发 <seealso cref="PackageCreateBegin"/> 事件
        /// </summary>
        protected virtual void OnPackageCreateBegin(PackageOperationEventArgs e)
        {
            if (PackageCreateBegin != null) PackageCreateBegin(this, e);
        }
        /// <summary>
        /// 当创建一个压缩包完全结束后发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageCreateEnd;
        /// <summary>
        /// 引发 <seealso cref="PackageCreateEnd"/> 事件
        /// </summary>
        protected virtual void OnPackageCreateEnd(PackageOperationEventArgs e)
        {
            if (PackageCreateEnd != null) PackageCreateEnd(this, e);
        }

        /// <summary>
        /// 当压缩包打开失败后发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageOpenFailed;

        /// <summary>
        /// 当压缩包创建失败后发生
        /// </summary>
        public event EventHandler<PackageOperationEventArgs> PackageCreateFailed;
        /// <summary>
        /// 引发 <seealso cref="PackageOpenFailed"/> 事件
        /// </summary>
        protected virtual void OnPackageOpenFailed(PackageOperationEventArgs ea)
        {
            if (PackageOpenFailed != null) PackageOpenFailed(this, ea);
        }
        /// <summary>
        /// 引发 <seealso cref="PackageCreateFailed"/> 事件
        /// </summary>
        protected virtual void OnPackageCreateFailed(PackageOperationEventArgs ea)
        {
            if (PackageCreateFailed != null) PackageCreateFailed(this, ea);
        }
        #endregion

        /// <summary>
        /// 获取或设置临时解压位置
        /// </summary>
        public string TargetPath { get; set; }
        /// <summary>
        /// 获取工作目录，如果已指定，返回已指定的目录，否则返回一个随机新建目录
        /// </summary>
        protected string GetWorkingPath()
        {
            // A set TargetPath is returned unchanged and is not created here; without one, every
            // call creates a new random directory, so each load gets its own temp root.
            if (!this.TargetPath.IsNullOrEmpty())
                return this.TargetPath;

            var path = Env.GetNewRandomWorkingDirectory();
            Directory.CreateDirectory(path);
            return path;
        }

        #region 协助函数
        /// <summary>
        /// 从流中读入一个整数
        /// </summary>
        protected int ReadInt32(Stream stream) { return BitConverter.ToInt32(ReadBuffer(stream, 4), 0); }

        /// <summary>
        /// 从流中读入一个无符号整数
        /// </summary>
        protected uint ReadUInt32(Stream stream) { return BitConverter.ToUInt32(ReadBuffer(stream, 4), 0); }

        /// <summary>
        /// 从流中读入一个无符号长整数
        /// </summary>
        protected ulong ReadUInt64(Stream stream) { return BitConverter.ToUInt64(ReadBuffer(stream, 8), 0); }

        /// <summary>
        /// 从流中读入一个长整数
        /// </summary>
        protected long ReadInt64(Stream stream) { return BitConverter.ToInt64(ReadBuffer(stream, 8), 0); }

        /// <summary>
        /// 从流中读入一个Unicode字符串并自动去除尾端空字符
        /// </summary>
        protected string ReadUnicodeString(Stream stream, int length) { return UnicodeEncoding.Unicode.GetString(ReadBuffer(stream, length)).Trim('\0'); }

        /// <summary>
        /// 从流中读入一个ASCII字符串并自动去除尾端空字符
        /// </summary>
        protected string ReadAnsiString(Stream stream, int length) { return ASCIIEncoding.ASCII.GetString(ReadBuffer(stream, length)).Trim('\0'); }

        /// <summary>
        /// 从流中读入一个utf8字符串并自动去除尾端空字符
        /// </summary>
        protected string ReadUtf8String(Stream stream, int length) { return UTF8Encoding.UTF8.GetString(ReadBuffer(stream, length)).Trim('\0'); }

        /// <summary>
        /// 从流中读入一段字节
        /// </summary>
        protected byte[] ReadBuffer(Stream stream, int length)
        {
            // Every fixed-length helper above goes through here. ReadInt32 and ReadUInt32 take 4
            // bytes, the 64-bit ones take 8, and BitConverter decodes them in the machine's byte
            // order. For the string helpers, length counts bytes, so n UTF-16 characters need 2n.
            // Trim('\0') strips nulls at both ends, e.g. 41 00 42 00 00 00 gives "AB".
            byte[] bytes = new byte[length];
            // Reads until length bytes have arrived; the end of the stream before that throws.
            int read = 0, count;
            while (read < length && (count = stream.Read(bytes, read, length - read)) > 0)
                read += count;
            // For length 4 and a stream that yields 3 bytes then 1, read goes to 3 then 4 and the
            // array is returned; 3 then 0 stops at 3 and throws. A length of 0 never reads and
            // returns an empty array.
            if (read != length)
                throw new UnexceptStreamEndException();
            return bytes;
        }

        /// <summary>
        /// 读出一个Unicode拆分的字符
        /// </summary>
        protected string ReadUnicodeString(Stream stream)
        {
            // Reads UTF-16 code units two bytes at a time until a 00 00 unit, which is consumed
            // but not kept; e.g. 41 00 42 00 00 00 yields "AB" and leaves the stream just past the
            // terminator.
            List<byte> result = new List<byte>(256);
            byte[] buffer = new byte[2];
            // A read returning fewer than two bytes also ends the string and drops any single byte
            // it returned, so without a terminator everything up to the end of the stream is
            // decoded.
            while (stream.Read(buffer, 0, 2) == 2 && (!(buffer[0] == 0 && buffer[1] == 0)))
            {
                result.AddRange(buffer);
            }

            return System.Text.UnicodeEncoding.Unicode.GetString(result.ToArray());
        }

        #endregion
    }
}
