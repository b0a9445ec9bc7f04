/*
 * Replaces the text at a set of source ranges in a file and reports the ranges that the new text
 * occupies afterwards. When ParserServices has an IDocument for the path, the edit goes through
 * that document; otherwise the file on disk is rewritten. The document path queues one replace per
 * range and binds each replace to the document so that its range follows the other edits. It then
 * applies all edits together and reads back and unbinds the bound ranges. The disk path reads the
 * file while detecting its encoding, splices the text through StringService.SetText, clears any
 * read-only attribute and writes the file back in the detected encoding.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using System.IO;
    using System.Text;
    using System.Collections;

    #region ChangeFileHelper
    public class ChangeFileHelper {
        /// <summary>
        /// Clears only the ReadOnly bit and leaves the other attributes unchanged; Refresh reloads
        /// the FileInfo's cached state.
        /// </summary>
        private static void MakeFileWritableIfNeeded(string path) {
            FileInfo info = new FileInfo(path);
            FileAttributes attributes = info.Attributes;
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
                info.Refresh();
            }
        }

        /// <summary>
        /// The StreamReader detects the encoding from a byte order mark. CurrentEncoding is read
        /// after ReadToEnd because detection happens during reading. An empty path returns empty
        /// text with Encoding.Default.
        /// </summary>
        private static string ReadFile(string path, out Encoding encoding) {
            encoding = Encoding.Default;
            if (path == null || path.Length == 0)
                return string.Empty;

            string text = string.Empty;
            using (StreamReader reader = new StreamReader(path, true)) {
                text = reader.ReadToEnd();
                encoding = reader.CurrentEncoding;
            }

            return text;
        }
        /// <summary>
        /// Nothing is written when the text is null or empty, so splicing that produces an empty
        /// result leaves the file as it was.
        /// </summary>
        private static void SaveFile(string path, string text, Encoding encoding) {
            if (path == null || path.Length == 0 || text == null || text.Length == 0)
                return;

            MakeFileWritableIfNeeded(path);

            using (StreamWriter writer = new StreamWriter(path, false, encoding))
                writer.Write(text);
        }

        private static IDocument GetTextDocument(string path) {
            if (path == null || path.Length == 0)
                return null;

            IDocument doc = ParserServices.DocumentServices.GetIDocumentImplementor(path);
            if (doc != null)
                return doc;

            return null;
        }

        /// <summary>
        /// Each element is cast directly to string, so a non-string element throws
        /// InvalidCastException, and an empty or null input yields an empty array.
        /// </summary>
        private static string[] ToStrings(object[] values) {
            if (values == null || values.Length == 0)
                return new string[0];

            string[] strings = new string[values.Length];
            for (int i = 0; i < strings.Length; i++)
                strings[i] = (string)values[i];

            return strings;
        }
        /// <summary>
        /// FillArray repeats the same replacement text once per range, then the array overload does
        /// the editing.
        /// </summary>
        private static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
            newRanges = null;
            if (ranges == null || ranges.Length == 0)
                return;
            if (text == null)
                text = string.Empty;

            string[] texts = ParserServices.StringService.FillArray(text, ranges.Length);
            ChangeTextDocument(document, ranges, texts, out newRanges);
        }
        /// <summary>
        /// The counts of ranges and expansions must match; otherwise nothing is edited and
        /// newRanges stays null. Binding keeps each edit's range current while the other queued
        /// edits shift the text. After the edits are applied, each bound range is copied and its
        /// binding released, and newRanges follows the order of ranges.
        /// </summary>
        private static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string[] expansions, out SourceRange[] newRanges) {
            newRanges = null;
            if (document == null || ranges == null || ranges.Length == 0 || expansions == null || expansions.Length == 0 || ranges.Length != expansions.Length)
                return;

            ArrayList replaceEdits = new ArrayList();

            int cnt = ranges.Length;
            for (int i = 0; i < cnt; i++) {
                QueuedReplace edit = document.QueueReplace(ranges[i], expansions[i]);
                edit.BindToCode(document);
                replaceEdits.Add(edit);
            }
            document.ApplyQueuedEdits();

            cnt = replaceEdits.Count;
            newRanges = new SourceRange[cnt];

            for (int i = 0; i < cnt; i++) {
                QueuedReplace edit = (QueuedReplace)replaceEdits[i];
                newRanges[i] = new SourceRange(edit.BoundRange);
                edit.RemoveBinding();
            }
        }

        /// <summary>
        /// Copies the new ranges into the collection by index, but only when both have the same
        /// count.
        /// </summary>
        private static void UpdateRanges(FileSourceRangeCollection fileRanges, SourceRange[] newFileRanges) {
            if (fileRanges.Count != newFileRanges.Length)
                return;

            for (int i = 0; i < fileRanges.Count; i++)
                fileRanges[i].Range = newFileRanges[i];
        }

        public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text) {
            SourceRange[] newRanges;
            ChangeFileOnDisk(path, ranges, text, out newRanges);
        }
        public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
            Encoding encoding;
            string oldText = ReadFile(path, out encoding);

            oldText = ParserServices.StringService.SetText(oldText, ranges, text, out newRanges);

            SaveFile(path, oldText, encoding);
        }

        public static void ChangeFile(string path, SourceRange[] ranges, string text) {
            SourceRange[] newRanges;
            ChangeFile(path, ranges, text, out newRanges);
        }
        /// <summary>
        /// A null or empty range array is a no-op that leaves newRanges null, and null text is
        /// treated as empty, which deletes the ranges. An open document is preferred, so the edit
        /// applies to its current contents rather than to the file on disk.
        /// </summary>
        public static void ChangeFile(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
            newRanges = null;
            if (ranges == null || ranges.Length == 0)
                return;
            if (text == null)
                text = string.Empty;

            IDocument document = GetTextDocument(path);
            if (document != null) {
                ChangeTextDocument(document, ranges, text, out newRanges);
                return;
            }

            ChangeFileOnDisk(path, ranges, text, out newRanges);
        }
    }
    #endregion
}
