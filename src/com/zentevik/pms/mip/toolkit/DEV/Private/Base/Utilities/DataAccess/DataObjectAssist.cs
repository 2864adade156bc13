/*
 * Merges one tree of data objects into another, and selects objects from a tree using a small
 * path-and-condition query language. CompleteDataObject walks the graft's attributes and copies
 * the ones the stem lacks. For nested data-set attributes it pairs nested objects through Conform
 * on the identity tags and merges each pair recursively. The Select methods build a Traverser,
 * which tokenises the query with the Scanner struct, steps through nested data-object attributes
 * with ParseObject, ParseFilter and Descent, and tests bracketed conditions that FilterParser
 * compiles into postfix code. A Traverser without a result list stops at the first hit; with a
 * list it collects every hit, and compiled conditions are cached per Traverser, keyed by query
 * text.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    internal static class DataObjectAssist
    {
        /// <summary>
        /// Decides whether two nested objects describe the same entity: their types must be equal,
        /// and each identity tag present in both must hold equal values. Tags missing from either
        /// side are skipped, so two objects of the same type that share none of the identity tags
        /// conform. Example: with identity {t}, stem t = [3, 4] and graft t = [3, 4] conform, while
        /// graft t = [3] does not, because the lengths differ.
        /// </summary>
        private static bool Conform(IDataObject stem, IDataObject graft, uint[] identity)
        {
            if (stem.Type != graft.Type)
            {
                return false;
            }

            // A null identity, or a stem with no attributes, lets any pair of the same type
            // conform.
            if (null == identity || 0 == stem.NumberOfAttributes)
            {
                return true;
            }

            for (int i = 0; i < identity.Length; ++i)
            {
                if (stem.HasAttribute(identity[i]) && graft.HasAttribute(identity[i]))
                {
                    int vr;
                    // The representation is read from the stem only, and the graft's value is
                    // fetched as the same kind of array.
                    AttributeInfoUtil.GetStoredPmsVR(stem, identity[i], out vr);
                    switch ((VR) vr)
                    {
                        case VR.xAT:
                        case VR.xFL:
                        case VR.xFD:
                        case VR.xSS:
                        case VR.xSL:
                        case VR.xUS:
                        case VR.xUL:
                        case VR.xDecimalString:
                            // These representations are compared as int arrays, length first and
                            // then element by element.
                            int[] a1 = DataObjectProxy.GetIntArray(stem, identity[i]);
                            int[] a2 = DataObjectProxy.GetIntArray(graft, identity[i]);
                            if (a1.Length != a2.Length)
                            {
                                return false;
                            }
                            for (int j = 0; j < a1.Length; ++j)
                            {
                                if (a1[j] != a2[j])
                                {
                                    return false;
                                }
                            }
                            break;
                        case VR.xLongString:
                        case VR.xShortString:
                            // The string representations are compared as string arrays, length
                            // first, then each element with ordinal == equality.
                            string[] s1 = DataObjectProxy.GetStringArray(stem, identity[i]);
                            string[] s2 = DataObjectProxy.GetStringArray(graft, identity[i]);
                            if (s1.Length != s2.Length)
                            {
                                return false;
                            }
                            for (int j = 0; j < s1.Length; ++j)
                            {
                                if (s1[j] != s2[j])
                                {
                                    return false;
                                }
                            }
                            break;
                        // Any other representation, including an unknown one, makes the pair
                        // non-conforming even when the values are equal, so only the
                        // representations listed above can serve as identity tags.
                        case VR.xUnknown:
                        case VR.xByte:
                        case VR.xOtherByte:
                        case VR.xOtherWord:
                        case VR.xLUT:
                        case VR.xUnspecified:
                        default:
                            return false;
                    }
                }
            }
            return true;
        }

        #region Data Object completion by merging attributes into a "stem" object

        /// <summary>
        /// Completes the specified data object.
        /// </summary>
        /// <param name="stem">The stem.</param>
        /// <param name="graft">The graft.</param>
        /// <param name="identity">The identity.</param>
        public static bool CompleteDataObject(IDataObject stem, IDataObject graft, uint[] identity)
        {
            // A graft with no attribute list leaves the stem unchanged; the method returns true on
            // every path.
            IList list = graft.Attributes;
            if (null == list)
            {
                return true;
            }

            foreach (IDataAttribute attr in list)
            {
                uint tag = attr.Tag;
                if (stem.HasAttribute(tag)) // check conformance
                {
                    // When both objects carry the tag, only nested data-set or item attributes are
                    // merged; a plain value already on the stem is kept and the graft's value is
                    // ignored.
                    if (attr.PMSRepresentation == (int) VR.xDataSet || attr.PMSRepresentation == (int) VR.xItem)
                    {
                        IDataObject[] subjects = DataObjectProxy.GetDataObjectArray(stem, tag);
                        IDataObject[] additions = DataObjectProxy.GetDataObjectArray(graft, tag);
                        // we use an array list because some of the attributes may already be held by the subject
                        ArrayList leftover = new ArrayList();
                        // leftover starts with every graft object; those that conform to some stem
                        // object are merged into it and removed from the list.
                        for (int k = 0; k < additions.Length; k++)
                        {
                            leftover.Add(additions[k]);
                        }
                        // Every stem object is paired with every graft object, so a graft object
                        // that conforms to several stem objects is merged into each of them.
                        for (int i = 0; i < subjects.Length; i++)
                        {
                            for (int j = 0; j < additions.Length; j++)
                            {
                                if (Conform(subjects[i], additions[j], identity))
                                {
                                    // The recursion applies the same rules one level down, with
                                    // the same identity tags.
                                    CompleteDataObject(subjects[i], additions[j], identity);
                                    if (leftover.Contains(additions[j]))
                                    {
                                        leftover.Remove(additions[j]);
                                    }
                                }
                            }
                        }
                        // The stem's array is replaced only when some graft object matched
                        // nothing. The new array lists the unmatched graft objects first, then the
                        // existing stem objects in their original order. Example: stem [S1, S2]
                        // and graft [G1, G2], with only G1 conforming to S1, gives [G2, S1, S2].
                        if (0 < leftover.Count)
                        {
                            for (int k = 0; k < subjects.Length; k++)
                            {
                                leftover.Add(subjects[k]);
                            }
                            DataObjectProxy.SetDataObjectArray(stem, tag,
                                               (IDataObject[]) leftover.ToArray(typeof (IDataObject)));
                        }
                    }
                }
                else // need to copy
                {
                    // A nested data-set attribute the stem lacks is copied whole, and any
                    // exception from the copy propagates to the caller.
                    if (attr.PMSRepresentation == (int) VR.xDataSet || attr.PMSRepresentation == (int) VR.xItem)
                    {
                        DeepCopySetAttribute(attr, stem);
                    }
                    else // just set the new attribute on the subject
                    {
                        // For plain values, any exception from creating or adding the copy is
                        // swallowed, so that attribute is left off the stem and merging continues
                        // with the next one.
                        try
                        {
                            DeepCopySetAttribute(attr, stem);
                        }
                        catch (Exception)
                        {
                            // ignore setting data that will result into an exception!!!
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a new attribute through the broker, initialises it from the source and adds it to
        /// the target; the target must also implement IDataObjectModify, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private static void DeepCopySetAttribute(IDataAttribute source, IDataObject target)
        {
            IBroker broker = Broker.GetBroker(null);
            IDataAttribute da = (IDataAttribute) broker.CreateInstance("IDataAttribute");
            da.InitFrom(source);
            ((IDataObjectModify) target).AddAttribute(da);
        }

        #endregion

        #region Data Object selection by query string filtering

        /// <summary>
        /// Selects the single object.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="query">The query.</param>
        public static IDataObject SelectSingleObject(IDataObject root, string query)
        {
            // A Traverser without a list works in single mode: the walk stops at the first object
            // that satisfies the whole query, and null means no object did.
            Traverser traverser = new Traverser(null, null);
            return traverser.SelectObjects(root, query);
        }

        /// <summary>
        /// Selects the objects.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="query">The query.</param>
        public static IDataObject[] SelectObjects(IDataObject root, string query)
        {
            // With no match handler, every '@' in a condition evaluates to true.
            return SelectObjects(root, query, null);
        }

        /// <summary>
        /// Selects the single object.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="query">The query.</param>
        /// <param name="match">The match.</param>
        public static IDataObject SelectSingleObject(IDataObject root, string query, MatchHandler match)
        {
            // match is called at each '@' in a condition; when it is null, '@' evaluates to true.
            Traverser traverser = new Traverser(null, match);
            return traverser.SelectObjects(root, query);
        }

        /// <summary>
        /// Selects the objects.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="query">The query.</param>
        /// <param name="match">The match.</param>
        public static IDataObject[] SelectObjects(IDataObject root, string query, MatchHandler match)
        {
            // The traverser appends each terminal hit to this list in the order the depth-first
            // walk reaches them; the array returned is a copy of that list.
            ArrayList list = new ArrayList();
            Traverser traverser = new Traverser(list, match);
            traverser.SelectObjects(root, query);
            IDataObject[] arr = new IDataObject[list.Count];
            list.CopyTo(arr);
            list.Clear();
            return arr;
        }

        /// <summary>
        /// Tokeniser for query text. The synthetic token codes are in the Unicode private-use
        /// range, so they cannot clash with literal punctuation such as '[', ']', '/', '(', ')' and
        /// '.', which come back as their own codes. Being a struct, it is copied on assignment and
        /// when passed as a parameter, so a copy handed to FilterParser advances independently of
        /// the original.
        /// </summary>
        private struct Scanner
        {
            /// <summary>
            /// getChar yields EOS past the end of input, so the scanning loops stop there without
            /// separate bounds checks.
            /// </summary>
            public const char EOS = '\uE000';
            public const char NAME = '\uE001';
            public const char DECNUM = '\uE002';
            public const char HEXNUM = '\uE003';
            public const char STRING = '\uE004';
            public const char HOOK = '\uE005';
            /// <summary>
            /// RO1 shares its value with IS, and RON shares its value with LIKE. Together they
            /// bracket the relational operators, and FilterParser tests op against [RO1, RON] to
            /// recognise a comparison. RO1 is also reused in compiled code as the unary existence
            /// test.
            /// </summary>
            public const char RO1 = '\uE010';
            public const char IS = '\uE010';
            public const char EQ = '\uE011';
            public const char NE = '\uE012';
            public const char LT = '\uE013';
            public const char LE = '\uE014';
            public const char GT = '\uE015';
            public const char GE = '\uE016';
            public const char LIKE = '\uE017';
            public const char RON = '\uE017';
            public const char NOT = '\uE030';
            public const char AND = '\uE031';
            public const char OR = '\uE032';
            public const char ANDIF = '\uE033';
            public const char ORIF = '\uE034';
            public const char UNKNOWN = '\uE1FF';
            /// <summary>
            /// Holds lower-case digits only; IsHexDigit lower-cases its argument first, so "#7FE0"
            /// and "#7fe0" are both accepted.
            /// </summary>
            private const string hexdigits = "0123456789abcdef";

            private string value;
            private string stream;
            private char token;
            private int pos;

            /// <summary>
            /// The token stays UNKNOWN until the first call to More.
            /// </summary>
            public Scanner(string input)
            {
                stream = input;
                value = null;
                token = UNKNOWN;
                pos = 0;
            }

            private char getChar()
            {
                return (pos < stream.Length) ? stream[pos] : EOS;
            }

            private void skipWhiteSpaces()
            {
                while (Char.IsWhiteSpace(getChar()))
                {
                    pos++;
                }
            }

            private static bool IsHexDigit(char digit)
            {
                return 0 <= hexdigits.IndexOf(Char.ToLower(digit));
            }

            /// <summary>
            /// Skips whitespace, reads the next token, stores its text in value and returns its
            /// code. value is the empty string for operators and punctuation.
            /// </summary>
            public char More()
            {
                skipWhiteSpaces();
                char c1 = getChar();
                value = "";
                int i;
                // A name starts with a letter and continues with letters, digits, '_' or '$', so
                // "Pixel_2" is a single NAME.
                if (Char.IsLetter(c1))
                {
                    i = pos;
                    while (Char.IsLetterOrDigit(getChar()) || '_' == getChar() || '$' == getChar())
                    {
                        pos++;
                    }
                    value = stream.Substring(i, pos - i);
                    return token = NAME;
                }
                else if ('-' == c1)
                {
                    // A '-' directly followed by digits makes a signed DECNUM, e.g. "-12" with
                    // value "-12"; with a space in between, as in "- 12", the '-' is returned on
                    // its own.
                    i = pos++;
                    if (Char.IsDigit(getChar()))
                    {
                        while (Char.IsDigit(getChar()))
                        {
                            pos++;
                        }
                        value = stream.Substring(i, pos - i);
                        return token = DECNUM;
                    }
                    value = stream.Substring(i, 1);
                    return c1;
                }
                else if (Char.IsDigit(c1))
                {
                    i = pos;
                    while (Char.IsDigit(getChar()))
                    {
                        pos++;
                    }
                    value = stream.Substring(i, pos - i);
                    return token = DECNUM;
                }
                else if ('#' == c1)
                {
                    // '#' introduces a hex number, and value holds the digits without the '#';
                    // e.g. "#1A" gives value "1A" and Number 26.
                    pos++;
                    if (IsHexDigit(getChar()))
                    {
                        i = pos;
                        while (IsHexDigit(getChar()))
                        {
                            pos++;
                        }
                        value = stream.Substring(i, pos - i);
                        return token = HEXNUM;
                    }
                    value = stream.Substring(pos - 1, 1);
                    return c1;
                }
                else if ('\'' == c1 || '"' == c1)
                {
                    // A quoted string ends at the next quote of the same kind, with no escape
                    // mechanism. value excludes the quotes, so "it's" in double quotes keeps its
                    // apostrophe, and a string with no closing quote runs to the end of input.
                    i = ++pos;
                    while (c1 != getChar() && EOS != getChar())
                    {
                        pos++;
                    }
                    value = stream.Substring(i, pos - i);
                    if (EOS != getChar())
                    {
                        pos++;
                    }
                    return token = STRING;
                }
                // Each remaining case consumes one character and then looks ahead for a possible
                // second one.
                pos++;
                if ('!' == c1)
                {
                    if (getChar() == '=')
                    {
                        pos++;
                        return token = NE;
                    }
                    return token = NOT; // default single not
                }
                else if ('=' == c1)
                {
                    // Both '=' and '==' yield EQ.
                    if ('=' == getChar())
                    {
                        pos++;
                    }
                    return token = EQ;
                }
                else if ('<' == c1)
                {
                    if ('=' == getChar())
                    {
                        pos++;
                        return token = LE;
                    }
                    return token = LT;
                }
                else if ('>' == c1)
                {
                    if ('=' == getChar())
                    {
                        pos++;
                        return token = GE;
                    }
                    return token = GT;
                }
                else if ('~' == c1)
                {
                    // '~' yields the regular-expression match operator.
                    return token = RON;
                }
                else if ('@' == c1)
                {
                    return token = HOOK;
                }
                else if ('&' == c1)
                {
                    // A single '&' is treated like '&&', and likewise '|' like '||' below;
                    // FilterParser evaluates both as short-circuit operators.
                    if ('&' == getChar())
                    {
                        pos++;
                    }
                    return token = ANDIF;
                }
                else if ('|' == c1)
                {
                    if ('|' == getChar())
                    {
                        pos++;
                    }
                    return token = ORIF;
                }
                // Any other character becomes its own token code; at the end of input this is EOS.
                return token = c1;
            }

            public string Value
            {
                // At the end of input Value is empty, whatever text was stored.
                get { return (EOS == token) ? "" : value; }
            }

            public char Token
            {
                get { return token; }
            }

            public bool IsNumber()
            {
                return (DECNUM == token || HEXNUM == token);
            }

            /// <summary>
            /// Both forms parse with the invariant culture. DECNUM accepts a leading sign. HEXNUM
            /// reads its digits as a full 32-bit pattern, so "#ffffffff" yields -1, which becomes
            /// 0xFFFFFFFF when cast back to uint as a tag. A decimal outside the int range throws
            /// OverflowException, and a token that is not a number gives 0.
            /// </summary>
            public int Number
            {
                get
                {
                    if (DECNUM == token)
                    {
                        return Int32.Parse(value, System.Globalization.NumberStyles.Integer,
                                           System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (HEXNUM == token)
                    {
                        return Int32.Parse(value, System.Globalization.NumberStyles.HexNumber,
                                           System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return 0;
                }
            }

            public string Residue
            {
                // Residue is the unread text after the current token; callers give it to a new
                // Scanner to parse the rest of the query.
                get { return stream.Substring(pos); }
            }

            public string Input
            {
                get { return stream; }
            }

            public int Pos
            {
                get { return pos; }
                // Setting Pos is how the parsers back up after peeking at a token. The value is
                // clamped to 0..Length, and the token is reset to UNKNOWN, or to EOS at the end,
                // so the next More scans again from there.
                set
                {
                    pos = (value < 0) ? 0 : ((value >= stream.Length) ? stream.Length : value);
                    token = (pos < stream.Length) ? UNKNOWN : EOS;
                }
            }
        }

        private struct Relay
        {
            private ArrayList list;
            private Hashtable filter;
            private MatchHandler match;

            public Relay(bool single, MatchHandler match)
            {
                list = (single) ? null : new ArrayList();
                filter = new Hashtable();
                this.match = match;
            }
        }

        /// <summary>
        /// Walks a tree of data objects for one query. A null list means single mode. hash caches
        /// compiled conditions by the text after '[', so a condition met again while visiting many
        /// objects is compiled only once. match is passed to every condition evaluation.
        /// </summary>
        private sealed class Traverser
        {
            private Hashtable hash;
            private ArrayList list;
            private MatchHandler match;

            public Traverser(ArrayList list, MatchHandler match)
            {
                this.list = list;
                this.match = match;
                hash = new Hashtable();
            }

            /// <summary>
            /// Applies the query at root. A leading '/' makes the query global: the rest is tried
            /// at root and then, through Descent, at every nested object at any depth. Without it,
            /// only the path starting at root is tried. In single mode the first hit is returned;
            /// in list mode hits go into list and the method returns null.
            /// </summary>
            public IDataObject SelectObjects(IDataObject root, string query)
            {
                // A null query selects the root itself in single mode and yields nothing in list
                // mode.
                if (null == query)
                {
                    return (null == list) ? root : null;
                }
                Scanner lex = new Scanner(query);
                bool local;
                string stream;
                if ('/' == lex.More())
                {
                    local = false;
                    stream = lex.Residue;
                    // For a global query the scanner moves past '/', so the check below sees the
                    // first real token, while stream holds the text after '/'.
                    lex.More();
                }
                else
                {
                    local = true;
                    stream = query;
                }

                IDataObject obj;
                // A query starting with '[' tests root itself; any other start is a path step into
                // root's nested attributes.
                if ('[' == lex.Token)
                {
                    obj = ParseFilter(root, stream);
                }
                else
                {
                    obj = ParseObject(root, stream);
                }

                if ((null != obj) && (null == list))
                {
                    return obj;
                }

                if (local)
                {
                    return null;
                }

                // Descent receives the full query, leading '/' included, so each nested object is
                // searched globally again, which extends the search to every depth.
                return Descent(root, query);
            }

            /// <summary>
            /// The condition is evaluated from a dataset being pointed to by a dataset (sub)attribute.
            /// Select objects matching this condition.    [action with side effects]
            /// </summary>
            private IDataObject Descent(IDataObject root, string query)
            {
                // Visits every nonzero tag whose stored representation is a data object or
                // data-object array, and runs SelectObjects on each nested object in order; in
                // single mode the first hit ends the walk.
                int rep;
                uint[] attrs = root.AttributeTags;
                foreach (uint tag in attrs)
                {
                    if (0 == tag)
                    {
                        continue;
                    }
                    AttributeInfoUtil.GetStoredPmsVR(root, tag, out rep);
                    if (PMSValueRep.DataObject != rep && PMSValueRep.DataObjectArray != rep)
                    {
                        continue;
                    }
                    IDataObject[] objs = DataObjectProxy.GetDataObjectArray(root, tag);
                    foreach (IDataObject obj in objs)
                    {
                        IDataObject found = SelectObjects(obj, query);
                        if ((null != found) && (null == list))
                        {
                            return found;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// The condition is evaluated first at the given object; only in that, no match condition
            /// is met, this datasets member attributes are analyzed. [action with side effects]
            /// </summary>
            private IDataObject ParseObject(IDataObject root, string query)
            {
                Scanner lex = new Scanner(query);
                IDataObjectDictionaryAccess da = (IDataObjectDictionaryAccess) root;
                int rep;

                // A bare "[condition]" step, reached after a '/' in ParseFilter, tests every
                // nested object of root against the condition, not root itself.
                if ('[' == lex.More())
                {
                    uint[] attrs = root.AttributeTags;
                    foreach (uint tag in attrs)
                    {
                        if (0 == tag)
                        {
                            continue;
                        }
                        AttributeInfoUtil.GetStoredPmsVR(root, tag, out rep);
                        if (PMSValueRep.DataObject != rep && PMSValueRep.DataObjectArray != rep)
                        {
                            continue;
                        }
                        IDataObject[] objs = DataObjectProxy.GetDataObjectArray(root, tag);
                        foreach (IDataObject obj in objs)
                        {
                            IDataObject found = ParseFilter(obj, query);
                            if ((null != found) && (null == list))
                            {
                                return found;
                            }
                        }
                    }
                }
                else
                {
                    // A step names the attribute by name or by #hex tag, optionally followed by
                    // ".Type" to require the nested object's type. Example: "Items.Entry[...]"
                    // selects nested objects of type Entry held in attribute Items. A tag of 0
                    // with a null name means any attribute, which is allowed only when a type is
                    // given, as in ".Entry".
                    uint tag = 0;
                    string name = null;
                    string type = null;

                    // parse is the text after the step's first token. It is replaced by the text
                    // after the type when ".Type" is present, and ParseFilter then applies it to
                    // each selected member.
                    string parse = lex.Residue;
                    if (Scanner.NAME == lex.Token)
                    {
                        tag = 0;
                        name = lex.Value;
                        lex.More();
                    }
                    else if (Scanner.HEXNUM == lex.Token)
                    {
                        tag = (uint)lex.Number;
                        name = null;
                        lex.More();
                    }

                    if ('.' == lex.Token)
                    {
                        lex.More();
                        if (Scanner.NAME == lex.Token)
                        {
                            parse = lex.Residue;
                            type = lex.Value;
                        }
                        else // not conforming
                        {
                            throw new System.FormatException();
                        }
                    }
                    else if (0 == tag && null == name) // again not conforming
                    {
                        throw new System.FormatException();
                    }

                    uint[] attrs = root.AttributeTags;
                    foreach (uint atag in attrs)  // find our dataset
                    {
                        if (0 == atag)
                        {
                            continue;
                        }
                        // A nonzero #hex tag must equal the attribute's tag; a name is compared
                        // with the dictionary name of the tag.
                        if (0 != tag && tag != atag)
                        {
                            continue;
                        }
                        AttributeInfoUtil.GetStoredPmsVR(root, atag, out rep);
                        if (PMSValueRep.DataObject != rep && PMSValueRep.DataObjectArray != rep)
                        {
                            continue;
                        }
                        if (null != name && name != da.GetName(atag))
                        {
                            continue;
                        }

                        IDataObject[] objs = DataObjectProxy.GetDataObjectArray(root, atag);
                        foreach (IDataObject memb in objs) // check next evl level
                        {
                            // Members whose type differs from the requested ".Type" are skipped.
                            if (null != type && type != memb.Type)
                            {
                                continue;
                            }
                            IDataObject found = ParseFilter(memb, parse);
                            if ((null != found) && (null == list))
                            {
                                return found;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// The condition is evaluated from an encapsulated dataset attribute at the given object.
            /// Decide to drill and/or to point to it. [selection, but no modifications]
            /// </summary>
            private IDataObject ParseFilter(IDataObject root, string query)
            {
                // Handles an optional "[condition]" at root, followed by the rest of the path. A
                // failed condition ends this branch with null; when nothing follows, root is a hit
                // and is added to the list in list mode.
                Scanner lex = new Scanner(query);
                lex.More();
                if ('[' == lex.Token)
                {
                    // This only checks that a ']' appears somewhere after '['; the bracket that
                    // closes this condition is checked after parsing.
                    int delim = lex.Residue.IndexOf(']');
                    if (0 > delim)
                    {
                        throw new System.FormatException();
                    }
                    // extract hash code for condition
                    string key = lex.Residue;
                    // short circuit if condition was processed earlier
                    FilterParser parse = (FilterParser) hash[key];
                    // The key is all the text after '[', which includes the rest of the path, so
                    // the same condition followed by different paths is compiled separately.
                    if (null != parse)
                    {
                        if (!parse.Match(root, match))
                        {
                            return null;
                        }
                        // Reuses the cached parser's end position. Both inputs share the text
                        // after '[', so the distance from the condition's end to the end of input
                        // is the same. Example: the cached input "[A]/B" ended after "A" at
                        // position 2, leaving 3 characters; for " [A]/B", of length 6, Pos becomes
                        // 3, just after "A", and the next More reads the ']'.
                        lex.Pos = lex.Input.Length - (parse.Residue.Input.Length - parse.Residue.Pos);
                        lex.More();
                    }
                    else
                    {
                        // FilterParser receives a copy of the scanner and advances its own copy.
                        // The parser is cached before it is evaluated, so it is reused even for
                        // objects that fail the condition.
                        parse = new FilterParser(lex);
                        hash[key] = parse;
                        if (!parse.Match(root, match))
                        {
                            return null;
                        }
                        // Taking back the parser's copy moves this scanner to just after the
                        // condition, where ']' must follow. This check is reached only when the
                        // condition holds for root.
                        lex = parse.Residue;
                        if (']' != lex.More())
                        {
                            throw new System.FormatException();
                        }
                    }
                    // Steps past the closing ']' to whatever follows the condition.
                    lex.More();
                }

                if ('/' == lex.Token)
                {
                    // After '/', a second '/' passes "/rest" to Descent, so the rest is searched
                    // at any depth below root; a single '/' makes the rest the next step into
                    // root's nested attributes. Example: "[a]//B" finds B anywhere below, whereas
                    // "[a]/B" looks only one level down.
                    string parse = lex.Residue;
                    if ('/' == lex.More())
                    {
                        return Descent(root, parse);
                    }
                    return ParseObject(root, parse);
                }
                else if (Scanner.EOS != lex.Token)
                {
                    throw new System.FormatException();
                }
                if (null != list)
                {
                    list.Add(root);
                }
                return root;
            }
        }

        /// <summary>
        /// Compiles one bracketed condition into postfix code and evaluates it against objects. The
        /// grammar is an or-expression of and-expressions of terms, with '&amp;' binding tighter
        /// than '|'. A term is '!(...)', '(...)', '@', an operand alone (existence test), or
        /// operand, relational operator, operand. Operand codes are followed in code by their
        /// value.
        /// </summary>
        private class FilterParser
        {
            private ArrayList code = new ArrayList(8);
            private Stack stack;
            private Scanner lex;

            /// <summary>
            /// Parsing happens once, here. stack is created afterwards, sized to the code length,
            /// and Match refuses to run without it.
            /// </summary>
            public FilterParser(Scanner lex)
            {
                code.Clear();
                stack = null;
                this.lex = lex;
                ParseAxpr();
                stack = new Stack(code.Count);
            }

            /// <summary>
            /// Returns a copy of the parser's scanner, positioned just after the last token of the
            /// condition.
            /// </summary>
            public Scanner Residue
            {
                get { return lex; }
            }

            private void ParseAxpr()
            {
                // ORIF is emitted with a placeholder offset. Once the right side and OR are
                // emitted, the offset becomes the number of entries after the offset slot, so a
                // true left side jumps over the right side and the OR. The right recursion groups
                // "a|b|c" as "a|(b|c)". If the next token is not '|', the position is restored so
                // the caller sees that token.
                ParseExpr();
                int flow = lex.Pos;
                lex.More();
                if (Scanner.ORIF == lex.Token)
                {
                    AddCode(Scanner.ORIF, 0);
                    int fill = code.Count;
                    ParseAxpr();
                    AddCode(Scanner.OR);
                    code[fill - 1] = code.Count - fill;
                    return;
                }
                lex.Pos = flow;
            }

            private void ParseExpr()
            {
                // Same scheme as ParseAxpr, for '&' with ANDIF and AND.
                ParseTerm();
                int flow = lex.Pos;
                lex.More();
                if (Scanner.ANDIF == lex.Token)
                {
                    AddCode(Scanner.ANDIF, 0);
                    int fill = code.Count;
                    ParseExpr();
                    AddCode(Scanner.AND);
                    code[fill - 1] = code.Count - fill;
                    return;
                }
                lex.Pos = flow;
            }

            private void ParseTerm()
            {
                // Reads the first token of a term. '!' must be followed by a parenthesised
                // expression, so "!A" alone throws FormatException.
                lex.More();
                if (Scanner.NOT == lex.Token)
                {
                    lex.More();
                    if ('(' == lex.Token)
                    {
                        ParseAxpr();
                        if (')' != lex.More())
                        {
                            throw new System.FormatException();
                        }
                    }
                    else
                    {
                        throw new System.FormatException();
                    }
                    AddCode(Scanner.NOT);
                    return;
                }
                if ('(' == lex.Token)
                {
                    ParseAxpr();
                    if (')' != lex.More())
                    {
                        throw new System.FormatException();
                    }
                    return;
                }
                if (IsArg(lex.Token))
                {
                    // The operand is emitted as its token code plus a value. Hex numbers carry an
                    // int; names, strings and decimals carry their text, so "42" stays a string
                    // until it is compared.
                    AddCode(lex.Token, ArgValue());
                    int flow = lex.Pos;
                    char op = lex.More();
                    // Only EQ through LIKE fall in this range. For '~', the right operand's text
                    // is compiled into a Regex once, at parse time, as in "Name ~ '^ab'".
                    if ((Scanner.RO1 <= op) && (op <= Scanner.RON))
                    {
                        if (!IsArg(lex.More()))
                        {
                            throw new System.FormatException();
                        }
                        AddCode(lex.Token,
                                (Scanner.RON != op) ? ArgValue() : new Regex(lex.Value));
                        AddCode(op);
                        return;
                    }
                    // With no operator, the operand stands alone and RO1 turns it into an
                    // existence test.
                    lex.Pos = flow;
                    AddCode(Scanner.RO1);
                    return;
                }
                if (Scanner.HOOK == lex.Token)
                {
                    // '@' is emitted without a value; Match calls the match handler at that point.
                    AddCode(Scanner.HOOK);
                    return;
                }
                throw new System.FormatException();
            }

            private static bool IsArg(char token)
            {
                return (Scanner.HEXNUM == token ||
                        Scanner.NAME == token ||
                        Scanner.STRING == token ||
                        Scanner.DECNUM == token);
            }

            private object ArgValue()
            {
                return (Scanner.HEXNUM == lex.Token) ? (object)lex.Number : (object)lex.Value;
            }

            private void AddCode(char op)
            {
                code.Add(op);
            }

            private void AddCode(char op, object value)
            {
                code.Add(op);
                // An operand value is appended only when the current token is not HOOK.
                if (Scanner.HOOK != lex.Token)
                {
                    code.Add(value);
                }
            }

            /// <summary>
            /// Used when Match gets no handler, which makes '@' always true.
            /// </summary>
            private static readonly MatchHandler matchStub = new MatchHandler(SelectorStub);

            private static bool SelectorStub(IDataObject obj)
            {
                return true;
            }

            /// <summary>
            /// Runs the postfix code on obj using the shared stack. Each operator pops its operands
            /// and pushes a bool, so one bool is left at the end and returned. Empty code or a
            /// missing stack gives false.
            /// </summary>
            public bool Match(IDataObject obj, MatchHandler matcher)
            {
                if (0 == code.Count || null == stack)
                {
                    return false;
                }
                IDataObjectDictionaryAccess da = (IDataObjectDictionaryAccess) obj;
                // The tags are read once per call and reused for every NAME lookup.
                uint[] tags = obj.AttributeTags;
                for (int pc = 0; pc < code.Count; pc++)
                {
                    char eval = (char) code[pc];
                    switch (eval)
                    {
                        case Scanner.DECNUM:
                        case Scanner.HEXNUM:
                        case Scanner.STRING:
                            // Literal operands are pushed as stored: an int for hex, a string for
                            // decimal and quoted text.
                            stack.Push(code[++pc]);
                            break;
                        case Scanner.HOOK:
                            stack.Push(
                                (null != matcher) ? (object)matcher(obj) : (object)matchStub(obj));
                            break;
                        case Scanner.NAME:
                            {
                                // A name resolves to the first nonzero tag of obj whose dictionary
                                // name equals it, pushed as a uint, or 0 when obj has no such
                                // attribute.
                                string name = (string)code[++pc];
                                uint tag = 0;
                                foreach (uint atag in tags)
                                {
                                    if (0 == atag)
                                    {
                                        continue;
                                    }
                                    if (da.GetName(atag) == name)
                                    {
                                        tag = atag;
                                        break;
                                    }
                                }
                                stack.Push(tag);
                                break;
                            }
                        case Scanner.RO1:
                            // Existence test: an int on top is a #hex tag checked with
                            // HasAttribute; a uint is a name already resolved, which exists when
                            // nonzero.
                            stack.Push((stack.Peek() is int) ? obj.HasAttribute((uint) (int) stack.Pop()) : !(0 == (uint) stack.Pop()));
                            break;

                        case Scanner.EQ:
                        case Scanner.NE:
                        case Scanner.LT:
                        case Scanner.LE:
                        case Scanner.GT:
                        case Scanner.GE:
                            {
                                // The right operand is popped first. PopValue turns tags into
                                // attribute values, so a #hex operand always names a tag, never a
                                // number. With an int on the left, cmp is a subtraction with the
                                // right side converted by Convert.ToInt32. With an int only on the
                                // right, the left string is converted. Otherwise the culture-aware
                                // String.Compare is used. Example: Rows stored as int 512 and
                                // "Rows >= 256" give 512 - 256 = 256, so the result is true.
                                object target = PopValue(obj);
                                object value = PopValue(obj);
                                if (value is uint)
                                {
                                    value = (int) (uint) value;
                                }
                                if (target is uint)
                                {
                                    target = (int) (uint) target;
                                }
                                int cmp;
                                // A missing attribute becomes null, which Convert.ToInt32 reads as
                                // 0 and String.Compare orders before any string.
                                if (value is int)
                                    cmp = ((int) value) - System.Convert.ToInt32(target);
                                else if (target is int)
                                    cmp = System.Convert.ToInt32((string) value) - (int) target;
                                else
                                    cmp = String.Compare((string) value, (string) target);
                                bool result = false;
                                switch (eval)
                                {
                                    case Scanner.EQ:
                                        result = (0 == cmp);
                                        break;
                                    case Scanner.NE:
                                        result = (0 != cmp);
                                        break;
                                    case Scanner.LT:
                                        result = (0 > cmp);
                                        break;
                                    case Scanner.LE:
                                        result = (0 >= cmp);
                                        break;
                                    case Scanner.GT:
                                        result = (0 < cmp);
                                        break;
                                    case Scanner.GE:
                                        result = (0 <= cmp);
                                        break;
                                }
                                stack.Push(result);
                                break;
                            }
                        case Scanner.RON:
                            {
                                // The Regex compiled at parse time is on top. The left operand is
                                // resolved and matched as a string, and the result is true on a
                                // match anywhere unless the pattern is anchored.
                                Regex value = (Regex) stack.Pop();
                                stack.Push(value.Match((string) PopValue(obj)).Success);
                                break;
                            }
                        case Scanner.NOT:
                            stack.Push(!PopTerm(obj));
                            break;
                        // The plain AND and OR follow the right side of an ANDIF or ORIF, so they
                        // run only when the left side did not already decide the result.
                        case Scanner.AND:
                            stack.Push(PopTerm(obj) & PopTerm(obj));
                            break;
                        case Scanner.ANDIF:
                            {
                                // Pops the left result and steps onto the offset; false jumps to
                                // the AND, which the loop increment then passes, leaving false.
                                // Example "A & B" compiles to
                                // NAME,"A",RO1,ANDIF,4,NAME,"B",RO1,AND; with A missing, pc goes
                                // from 4 to 8 and then 9, and the result is false.
                                bool res1 = PopTerm(obj);
                                pc++;
                                if (!res1)
                                {
                                    pc += (int) code[pc];
                                }
                                stack.Push(res1);
                                break;
                            }
                        case Scanner.OR:
                            stack.Push(PopTerm(obj) | PopTerm(obj));
                            break;
                        case Scanner.ORIF:
                            {
                                // Mirror image of ANDIF: a true left side jumps past the right
                                // side and the OR.
                                bool res1 = PopTerm(obj);
                                pc++;
                                if (res1)
                                {
                                    pc += (int) code[pc];
                                }
                                stack.Push(res1);
                                break;
                            }
                    }
                }
                return (bool) stack.Pop();
            }

            private object PopValue(IDataObject obj)
            {
                // A tag operand, an int from #hex or a uint from a name, is replaced by its
                // attribute's value: null if the attribute is absent, a string when it is stored
                // as a string or string array, and an int otherwise. Other values are returned
                // unchanged.
                object value = stack.Pop();
                if (value is int || value is uint)
                {
                    uint tag;
                    if (value is int)
                    {
                        tag = (uint)((int)value);
                    }
                    else
                    {
                        tag = (uint)value;
                    }
                    if (!obj.HasAttribute(tag))
                    {
                        return null;
                    }
                    int rep = DataObjectProxy.GetVRTypeCode(obj, tag);
                    return (PMSValueRep.String == rep || PMSValueRep.StringArray == rep)
                               ? (object)DataObjectProxy.GetString(obj, tag)
                               : (object)DataObjectProxy.GetInt(obj, tag);
                }
                return value;
            }

            private bool PopTerm(IDataObject obj)
            {
                // Pops a term's bool result; a MatchHandler on the stack is called with obj
                // instead.
                object value = stack.Pop();
                return (value is MatchHandler) ? (value as MatchHandler)(obj) : (bool)value;
            }

            private void DumpCode()
            {
                for (int i = 0; i < code.Count; ++i)
                {
                }
            }
        }

        #endregion
    }
}
