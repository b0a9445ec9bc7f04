/*
 * Exception type for this parser; its constructors pass the optional message and inner exception
 * straight to Exception.
 */
namespace DevExpress.SolriNex.StructuralParser {
  using System;
  public class ParserException : Exception {
    public ParserException() {
    }
    public ParserException(string msg) : base(msg) {
    }
    public ParserException(string msg, Exception innerException) : base(msg, innerException) {
    }
  }
}
