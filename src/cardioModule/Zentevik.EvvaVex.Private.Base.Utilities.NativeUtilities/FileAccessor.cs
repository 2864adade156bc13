/*
 * Wraps kernel32 file functions through P/Invoke so a file can be opened, read, written,
 * positioned and sized through a raw int handle held in the instance. An Open method stores the
 * name and handle, and Read, Write, Seek, GetPosition, GetFileSize and Flush all pass that handle
 * on, so an Open must come first. Close releases it and sets it to 0.
 */
using System;using System.Diagnostics;using System.IO;using System.Runtime.InteropServices;using System.Text;namespace
Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities { public unsafe class FileAccessor { [DllImport("kernel32", EntryPoint
= "CreateFile", CharSet= CharSet.Unicode, SetLastError=true)] public static extern int CreateFile(string filename, uint
desiredAccess, uint shareMode, uint attributes, uint creationDisposition, uint flagsAndAttributes, uint templateFile); [DllImport
("kernel32", EntryPoint = "SetFilePointerEx", SetLastError=true)] protected static extern bool SetFilePointerEx(int hFile, long
lDistanceToMove, long *lpDistanceToMoveHigh, uint dwMoveMethod); [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError
=true)] private static extern int ReadFile(int hFile, void *lpBuffer, int nBytesToRead, int *nBytesRead, int overlapped);
/// <summary>
/// SetLastError=true lets callers fetch the failure code with Marshal.GetLastWin32Error right after
/// the call. ReadFile and WriteFile return 0 on failure, and an overlapped argument of 0 keeps each
/// call synchronous.
/// </summary>
[DllImport("kernel32", EntryPoint = "WriteFile", SetLastError=true)] private static extern int WriteFile(int hFile, void
*lpBuffer, int nBytesToWrite, int *nBytesWritten, int overlapped); [DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError
=true)] public static extern int CloseHandle(int hFile); [DllImport("kernel32", EntryPoint="FlushFileBuffers", SetLastError
=true)] private static extern bool FlushFileBuffers(int hFile); [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError
=true)] private static extern int GetFileSize(int hFile, int *lpFileSizeHigh); [DllImport("kernel32", EntryPoint =
"GetLastError", SetLastError=true)] private static extern int GetLastError() ; [DllImport("kernel32.dll", SetLastError=true)]
public static extern bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut); protected const uint GENERIC_READ = (0x80000000)
; protected const uint GENERIC_WRITE = (0x40000000); protected const uint FILE_SHARE_READ = 0x00000001; protected const uint
FILE_SHARE_WRITE = 0x00000002; private const uint FILE_ATTRIBUTE_NORMAL = (0x00000080); private const uint
FILE_FLAG_WRITE_THROUGH = (0x80000000); private const uint FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000; private const uint
FILE_FLAG_NO_BUFFERING = (0x20000000); public const uint CREATE_NEW = 1; public const uint CREATE_ALWAYS = 2; public const uint
OPEN_EXISTING = 3; public const uint OPEN_ALWAYS = 4; public const int INVALID_HANDLE = -1; public const int
ERROR_PIPE_BUSY=231; public const int ERROR_SEM_TIMEOUT=121; private const int FORMAT_MESSAGE_IGNORE_INSERTS=0x00000200;
/// <summary>
/// GetMessage combines these flags with FORMAT_MESSAGE_IGNORE_INSERTS so the text comes from the
/// system message table with placeholders left untouched. IGNORE_INSERTS (0x200, which is 512) also
/// serves as the StringBuilder capacity.
/// </summary>
private const int FORMAT_MESSAGE_FROM_SYSTEM=0x00001000; private const int FORMAT_MESSAGE_ARGUMENT_ARRAY=0x00002000;
/// <summary>
/// The handle and fileName fields are the state all instance methods share. OpenExisting asks for
/// read access only. FileShare.ReadWrite casts to 3, equal to FILE_SHARE_READ | FILE_SHARE_WRITE,
/// and FileMode.Open casts to 3, matching OPEN_EXISTING. No exception is thrown, so a caller
/// compares the result with INVALID_HANDLE (-1).
/// </summary>
[DllImport("kernel32",EntryPoint= "FormatMessage",SetLastError=true,CharSet=CharSet.Unicode)] protected static extern int
FormatMessage(int dwFlags, int lpSource, int dwMessageId, int dwLanguageId, StringBuilder lpBuffer, int nSize, int
va_list_arguments); protected int handle; protected string fileName; private const int FILE_CURRENT = 1; public int OpenExisting(string
theFileName) { fileName = theFileName; handle = CreateFile(fileName, GENERIC_READ, (uint)FileShare.ReadWrite,0,
(uint)FileMode.Open, 0, 0 ); return handle; } public int OpenExistingWithAppend(string theFileName) { fileName =
theFileName; handle = CreateFile(fileName, GENERIC_WRITE | GENERIC_READ, (uint)FileShare.ReadWrite,0, (uint)FileMode.Open, 0, 0 );
// Read adds offset to the buffer address in bytes, so offset 16 on a buffer at address A fills
// from A+16. The caller keeps offset plus length inside the buffer. The result is the count
// actually read, which may be below length and is 0 at end of file.
return handle; } public string FileName { get{return fileName;} } public int Handle { get{return handle;} } public int Read
(IntPtr buffer, int offset, int length) { int numberOfBytesRead = 0; uint off = (uint)offset; int r = ReadFile(handle, (void
*)((long)buffer + off), length, &numberOfBytesRead, 0 ); if(r==0 || r==-1)//failed
{ int iError=Marshal.GetLastWin32Error() ; throw
new Exception(GetMessage(iError)); } return numberOfBytesRead; } public int Read(byte[] buffer, int offset, int length) { int
numberOfBytesRead = 0; uint off = (uint)offset; fixed(byte *pBuff = buffer) { int r = ReadFile(handle, (void *)(pBuff + off),
length, &numberOfBytesRead, 0 ); if(r==0 || r==-1)//failed
{ int iError=Marshal.GetLastWin32Error() ; throw new Exception(
GetMessage(iError)); } } return numberOfBytesRead; } public void Seek(long offset) { bool bres = SetFilePointerEx(handle, offset
, null, 0/*FILE_BEGIN*/); if(bres ==false) { int iError = Marshal.GetLastWin32Error(); string str = "SetFilePointer() failed:"
+ GetMessage(iError); throw new Exception(str); } } public long GetPosition(){ long th; bool bres = SetFilePointerEx(handle, 0,
&th, FILE_CURRENT); if(bres ==false) { int iError = Marshal.GetLastWin32Error(); string str = "GetPosition() failed:" +
GetMessage(iError); throw new Exception(str); } return th; } public long GetFileSize() { int fileSizeHigh = 0; int fileSize = GetFileSize(handle,
&fileSizeHigh); if (fileSize ==-1 && Marshal.GetLastWin32Error() != 0) // we had an error
{ int res = GetLastError(); string s = GetMessage(res); throw new IOException(
"Error getting file size: " + s.ToString()); } return ((long)fileSizeHigh << 32) | (uint)fileSize; } public void Close(){ CloseHandle(handle); handle =
0; } public bool Flush() { return FlushFileBuffers(handle); } public int OpenWriting(string theFileName) {
// FileMode.OpenOrCreate casts to 4, matching OPEN_ALWAYS, so a missing file is created. Error
// codes 32 and 112 become IOException carrying the code, and any other failure becomes a plain
// Exception.
fileName = theFileName; handle = CreateFile(fileName, GENERIC_WRITE | GENERIC_READ, (uint)FileShare.ReadWrite, 0,
(uint)FileMode.OpenOrCreate, 0, 0 ); if(handle == 0 || handle == -1) { int iError=Marshal.GetLastWin32Error() ;if(iError==32 ||
iError==112)throw new IOException(GetMessage(iError),iError); else throw new Exception(GetMessage(iError)); } return handle; }
/// <summary>
/// fixed pins the array so the garbage collector cannot move it while WriteFile holds the pointer.
/// Writing starts offset bytes into the array.
/// </summary>
public int Write(byte[] buffer, int offset, int length) { int numberOfBytesWritten = 0; fixed(byte *pBuff = buffer) { int r =
WriteFile(handle,(void*)(pBuff + offset), length, &numberOfBytesWritten, 0 ); if(r==0 || r==-1)//failed
{ int iError=Marshal.
GetLastWin32Error() ; throw new Exception(GetMessage(iError)); } } return numberOfBytesWritten; } public int Write(IntPtr
buffer, int offset, int length) { int numberOfBytesWritten = 0; int r = WriteFile(handle, (void *)((long)buffer + offset),
length, &numberOfBytesWritten, 0 ); if(r==0 || r==-1)//failed
{ int iError=Marshal.GetLastWin32Error() ; throw new Exception(
GetMessage(iError)); } return numberOfBytesWritten; } private static string GetMessage(int errorCode) { StringBuilder sb = new
StringBuilder(FORMAT_MESSAGE_IGNORE_INSERTS); FormatMessage(FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_FROM_SYSTEM |
FORMAT_MESSAGE_ARGUMENT_ARRAY, 0, errorCode, 0, sb, sb.Capacity, 0);
// If FormatMessage finds no text for the code, the builder stays empty and the thrown exception
// carries an empty message or just its prefix.
return sb.ToString(); } } }
