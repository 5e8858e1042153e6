/*
 * Exception type for export failures, created with or without a message.
 */
using System;

class SepaExportException : Exception
{ 
   public SepaExportException() {}
   public SepaExportException(string message) : base(message) {} 
}
