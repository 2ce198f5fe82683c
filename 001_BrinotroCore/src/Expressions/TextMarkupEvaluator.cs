/*
 * Splits a template in one character pass into literal text, %name% field references and
 * @NAME(...) function calls, and later rebuilds the text with current values. Parse checks that
 * each referenced field exists and parses each function into a FunctionEvaluator kept per item, so
 * errors show at parse time and Evaluate only reads values. The caller's field and constant
 * collections are kept by reference, so values changed between Parse and Evaluate show up in the
 * output. Parse must succeed before Evaluate or MarkupItems, and a failed Parse leaves the
 * evaluator unparsed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brinotro.Core.Expressions
{
    public class TextMarkupEvaluator
    {
        private List<TextMarkupItem> _markupItems = new List<TextMarkupItem>();
        /// <summary>
        /// Keyed by the item object itself. TextMarkupItem does not override equality, so lookups
        /// need the same instance held in _markupItems.
        /// </summary>
        private Dictionary<TextMarkupItem, FunctionEvaluator> _functions = new Dictionary<TextMarkupItem, FunctionEvaluator>();
        private string _text;
        private FieldCollection _fields;
        private FieldCollection _constants;
        /// <summary>
        /// Text output for a field whose name is no longer in the collection at evaluation time;
        /// null keeps the raw %name%.
        /// </summary>
        private string _missingFieldText;

        public string MissingFieldText
        {
            get { return _missingFieldText; }
            set { _missingFieldText = value; }
        }

        public bool IsParsed
        {
            // Also false after a Parse that threw, since the failure path clears _text.
            get { return _text != null; }
        }

        public List<TextMarkupItem> MarkupItems
        {
            get
            {
                if (!IsParsed)
                {
                    throw new System.InvalidOperationException("No text has been parsed.");
                }
                return _markupItems;
            }
        }

        public void Parse(string s, FieldCollection fields)
        {
            Parse( s, fields, null );
        }

        /// <summary>
        /// Adds the range [startPosition, endPosition) as one item and ignores empty ranges, which
        /// arise when a marker starts at the very beginning or right after another item.
        /// Undetermined ranges are stored as Text.
        /// </summary>
        protected void AddMarkupItem(TextMarkupType markupType, int startPosition, int endPosition)
        {
            if( endPosition > startPosition )
            {
                // pick up some special cases
                if (markupType == TextMarkupType.Undetermined)
                {
                    markupType = TextMarkupType.Text;
                }

                TextMarkupItem item = new TextMarkupItem( _text, markupType, startPosition, endPosition );

                switch( markupType )
                {
                    case TextMarkupType.Field:
                        string id = item.ToString();
                        // "%%" is rejected, and the name between the % signs must already be in
                        // the collection at parse time.
                        if( id.Length < 3)
                        {
                            throw new ExpressionException( "Invalid identifier: " + id );
                        }
                        id = id.Substring( 1, id.Length - 2 );
                        if( !_fields.ContainsField( id ) )
                        {
                            throw new ExpressionException("Identifier cannot be found: " + id );
                        }
                        break;

                    case TextMarkupType.Function:
                        // Functions are parsed once here; a parse error propagates and fails the
                        // whole Parse.
                        FunctionEvaluator f = new FunctionEvaluator();
                        f.Parse( item.ToString(), _fields, _constants );
                        _functions.Add( item, f );
                        break;
                }

                _markupItems.Add( item );
            }
        }

        public void Parse(string s, FieldCollection fields, FieldCollection constants)
        {
            _text = s;
            _fields = fields;
            _constants = constants;
            _markupItems.Clear();
            _functions.Clear();

            // lstart is where the current item began and ltype is its kind. Undetermined marks the
            // start of a new item and becomes Text once a character is consumed. For "Hi %Name%,
            // @IF(x,y,z)!" the items are "Hi ", "%Name%", ", ", "@IF(x,y,z)" and "!".
            int lstart = 0;
            int pos = 0;
            TextMarkupType ltype = TextMarkupType.Undetermined;
            int parenDepth = 0;
            bool inquotes = false;
            bool inbackslash = false;

            try
            {
                foreach( char c in _text )
                {
                    switch (c)
                    {
                        case '%':
                            switch( ltype )
                            {
                                case TextMarkupType.Undetermined:
                                case TextMarkupType.Text:
                                    // A '%' after an odd run of backslashes stays in the text;
                                    // after an even run it starts a field.
                                    if (!inbackslash)
                                    {
                                        AddMarkupItem(ltype, lstart, pos );
                                        lstart = pos;
                                        ltype = TextMarkupType.Field;
                                    }
                                    break;
                                case TextMarkupType.Field:
                                    // The closing % is included, so the field item spans both
                                    // signs, and the next item starts just after it.
                                    AddMarkupItem(ltype, lstart, pos + 1);
                                    lstart = pos + 1;
                                    ltype = TextMarkupType.Undetermined;
                                    break;
                            }
                            break;
                        case '@':
                            // Inside a field '@' is just part of the name; only text can start a
                            // function.
                            switch( ltype )
                            {
                                case TextMarkupType.Undetermined:
                                case TextMarkupType.Text:
                                    if (!inbackslash)
                                    {
                                        AddMarkupItem(ltype, lstart, pos );
                                        lstart = pos;
                                        ltype = TextMarkupType.Function;
                                    }
                                    break;
                            }
                            break;
                        case '\\':
                            switch (ltype)
                            {
                                // Inside a function, backslashes count only within quotes, where
                                // they keep an escaped quote from closing the string.
                                case TextMarkupType.Function:
                                    if (inquotes)
                                    {
                                        inbackslash = !inbackslash;
                                    }
                                    break;
                                case TextMarkupType.Undetermined:
                                case TextMarkupType.Text:
                                    inbackslash = !inbackslash;
                                    break;
                            }
                            break;
                        case '"':
                            if (TextMarkupType.Function == ltype)
                            {
                                if (inquotes)
                                {
                                    if (!inbackslash)
                                    {
                                        inquotes = false;
                                    }
                                }
                                else
                                {
                                    inquotes = true;
                                }
                            }
                            break;
                        // Parentheses inside quoted strings are not counted, so in @F("a)") the
                        // function ends at the last ')'.
                        case '(':
                            if (TextMarkupType.Function == ltype)
                            {
                                if (!inquotes)
                                {
                                    parenDepth++;
                                }
                            }
                            break;
                        case ')':
                            if (TextMarkupType.Function == ltype)
                            {
                                if (!inquotes)
                                {
                                    parenDepth--;
                                    // The function item closes when the depth returns to zero and
                                    // includes that ')'. A ')' before any '(' also closes it.
                                    if (parenDepth <= 0)
                                    {
                                        AddMarkupItem(ltype, lstart, pos + 1);
                                        lstart = pos + 1;
                                        ltype = TextMarkupType.Undetermined;
                                    }
                                }
                            }
                            break;
                    }

                    // Clears the escape after any other character, so a backslash affects only the
                    // next character.
                    if (!(TextMarkupType.Function == ltype && !inquotes) && inbackslash && c != '\\') // quotes reset backslahses, bit only in functions
                    {
                        inbackslash = false;
                    }

                    switch (ltype)
                    {
                        case TextMarkupType.Undetermined:
                            ltype = TextMarkupType.Text;
                            break;
                    }
                    pos++;
                }

                // Adds the last item. An unclosed field or function is still added under its type,
                // so it goes through the same checks and can fail them.
                AddMarkupItem(ltype, lstart, pos);
            }
            catch (Exception ex)
            {
                // On any failure the evaluator is left unparsed with no items, while _fields and
                // _constants keep the new values.
                _text = null;
                _functions.Clear();
                _markupItems.Clear();
                throw ex;
            }
        }

        public string Evaluate(string s, FieldCollection fields)
        {
            return Evaluate( s, fields, null );
        }

        public string Evaluate(string s, FieldCollection fields, FieldCollection constants)
        {
            Parse( s, fields, constants );
            return Evaluate();
        }

        /// <summary>
        /// Each function is evaluated again on every call, and the items are joined in source
        /// order.
        /// </summary>
        public string Evaluate()
        {
            if( _text == null )
            {
                throw new InvalidOperationException( "No text has been parsed before evaluating: TextMarkupEvaluator.Evaluate()" );
            }

            StringBuilder res = new StringBuilder();
            foreach( TextMarkupItem item in _markupItems )
            {
                string iText = GetItemText( item );
                if( iText.Length > 0)
                {
                    res.Append(iText);
                }
            }

            return res.ToString();
        }

        /// <summary>
        /// Returns the FunctionEvaluator of a function item and null for every other item type.
        /// </summary>
        public object GetItemObject(TextMarkupItem item)
        {
            switch( item.MarkupType )
            {
                case TextMarkupType.Field:
                    return null;
                    
                case TextMarkupType.Function:
                    return _functions[ item ];
            }
            return null;
        }

        public string GetItemText(TextMarkupItem item)
        {
            switch( item.MarkupType )
            {
                case TextMarkupType.Field:
                    // The name is what lies between the two % signs. A name checked at parse time
                    // can be missing only if the collection changed since then.
                    string ident = item.ToString().Substring(1, item.ToString().Length - 2 );
                    if( _fields.ContainsField( ident ) )
                    {
                        return _fields[ ident ].AsString();
                    }
                    else if( _missingFieldText != null)
                    {
                        return _missingFieldText;
                    }
                    else
                    {
                        return item.ToString();
                    }

                case TextMarkupType.Function:
                    return _functions[ item ].Evaluate().AsString();

                case TextMarkupType.Text:
                    // unescape
                    return item.ToString().Replace( "\\@", "@" ).Replace( "\\%", "%" );
            }
            return "";
        }

        /// <summary>
        /// Returns each name once, in the order first met, from field items, from function
        /// arguments and from % pairs left in text items.
        /// </summary>
        public List<string> GetIdentifiers()
        {
            List<string> idents = new List<string>();

            foreach (TextMarkupItem i in _markupItems)
            {
                switch( i.MarkupType)
                {
                    case TextMarkupType.Field:
                        string ident = i.ToString();
                        ident = ident.Substring(1, ident.Length - 2);
                        if (!idents.Contains(ident))
                        {
                            idents.Add(ident);
                        }
                        break;

                    case TextMarkupType.Text:
                        // string expression identifiers
                        StringExpressionEvaluator strExpr = new StringExpressionEvaluator();
                        strExpr.Parse( i.ToString(), _fields );
                        List<string> sidents = strExpr.GetIdentifiers();
                        foreach( string si in sidents )
                        {
                            if( !idents.Contains( si ) )
                            {
                                idents.Add( si );
                            }
                        }
                        break;

                    case TextMarkupType.Function:
                        // identifier functions
                        List<string> fidents = _functions[ i ].GetIdentifiers();
                        foreach( string fi in fidents)
                        {
                            if( !idents.Contains( fi ) )
                            {
                                idents.Add( fi );
                            }
                        }
                        break;
                }
            }
            return idents;
        }

        /// <summary>
        /// Null before Parse or after a failed one.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
