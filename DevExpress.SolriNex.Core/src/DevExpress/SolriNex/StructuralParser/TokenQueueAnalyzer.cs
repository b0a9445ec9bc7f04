using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Analyzes token queues to ensure that the tokens have been postfix parsed successfully.
    /// </summary>
    /// <remarks>
    /// Use the Accept method to pass TokenQueues to this instance. This will
    /// update the properties of this class, which can be used to determine parsing success.
    /// </remarks>
    public abstract class TokenQueueAnalyzer
    {
        private bool _HasEvent;
        private bool _HasDelegate;
        private bool _HasUnparentedCurlyBraceOpen;
        private bool _HasConst;
        /// <summary>
        /// -1 means no '=' position has been recorded.
        /// </summary>
        private int _EqualsPos = -1;
        /// <summary>
        /// -1 means no '(' position has been recorded.
        /// </summary>
        private int _ParenPos = -1;
        private bool _HasInterface;
        private bool _HasEnum;
        private bool _HasStruct;
        private bool _HasUnparentedEquals;
        private bool _HasUnparentedComma;
        private bool _HasClass;
        private bool _HasOperatorKeyword;
        private bool _HasGet;
        private bool _HasSet;
        private bool _HasAnonymousMethodExpression;
        /// <summary>
        /// Starts at 0. Only AnalyzeQueue or callers change it.
        /// </summary>
        private int _LeftSideTokenCount = 0;
        private bool _LastTokenIsColon;
        /// <summary>
        /// Holds the last non-null queue passed to Accept.
        /// </summary>
        private TokenQueueBase _Queue;

        public TokenQueueAnalyzer()
        {
        }

        /// <summary>
        /// Analyzes a TokenQueue. Sets the properties of this class according to how the queue has been parsed.
        /// </summary>
        public void Accept(TokenQueueBase queue)
        {
            // A null queue is ignored. Queue and every flag keep their values from the previous
            // call.
            if (queue == null)
                return;

            // Queue is set before AnalyzeQueue runs, so derived code may read Queue during
            // analysis.
            _Queue = queue;
            // Nothing here resets the flags or positions before analysis. Reusing an instance
            // carries earlier results over unless AnalyzeQueue clears them. For example, HasClass
            // set by one queue stays true for a later queue without 'class'.
            AnalyzeQueue(queue);
        }

        /// <summary>
        /// Called only from Accept, with a non-null queue that Queue already returns.
        /// Implementations are responsible for setting every property they want to reflect this
        /// queue.
        /// </summary>
        protected abstract void AnalyzeQueue(TokenQueueBase queue);

        /// <summary>
        /// The original token queue that was accepted by this analyzer.
        /// </summary>
        public TokenQueueBase Queue
        {
            get { return _Queue; }
        }

        /// <summary>
        /// True if the 'class' keyword was found.
        /// </summary>
        public bool HasClass
        {
            get { return _HasClass; }
            set
            {
                // Assignment happens only when the value differs, and no other action follows
                // either way.
                if (_HasClass == value)
                    return;
                _HasClass = value;
            }
        }

        /// <summary>
        /// True if the 'struct' keyword was found.
        /// </summary>
        public bool HasStruct
        {
            get { return _HasStruct; }
            set
            {
                if (_HasStruct == value)
                    return;
                _HasStruct = value;
            }
        }

        /// <summary>
        /// True if the 'enum' keyword was found.
        /// </summary>
        public bool HasEnum
        {
            get { return _HasEnum; }
            set
            {
                if (_HasEnum == value)
                    return;
                _HasEnum = value;
            }
        }

        /// <summary>
        /// True if the 'interface' keyword was found.
        /// </summary>
        public bool HasInterface
        {
            get { return _HasInterface; }
            set
            {
                if (_HasInterface == value)
                    return;
                _HasInterface = value;
            }
        }

        /// <summary>
        /// True if the 'delegate' keyword was found.
        /// </summary>
        public bool HasDelegate
        {
            get { return _HasDelegate; }
            set
            {
                if (_HasDelegate == value)
                    return;
                _HasDelegate = value;
            }
        }

        /// <summary>
        /// True if the 'event' keyword was found.
        /// </summary>
        public bool HasEvent
        {
            get { return _HasEvent; }
            set
            {
                if (_HasEvent == value)
                    return;
                _HasEvent = value;
            }
        }

        /// <summary>
        /// True if the 'const' keyword was found.
        /// </summary>
        public bool HasConst
        {
            get { return _HasConst; }
            set
            {
                if (_HasConst == value)
                    return;
                _HasConst = value;
            }
        }

        /// <summary>
        /// True if the 'get' accessor keyword was found.
        /// </summary>
        public bool HasGet
        {
            get { return _HasGet; }
            // Unlike the other flags, this setter assigns without comparing first. The result is
            // the same.
            set { _HasGet = value; }
        }

        /// <summary>
        /// True if the 'set' accessor keyword was found.
        /// </summary>
        public bool HasSet
        {
            get { return _HasSet; }
            set { _HasSet = value; }
        }

        /// <summary>
        /// True if a non-nested '=' token was found.
        /// </summary>
        public bool HasUnparentedEquals
        {
            get { return _HasUnparentedEquals; }
            set
            {
                if (_HasUnparentedEquals == value)
                    return;
                _HasUnparentedEquals = value;
            }
        }

        /// <summary>
        /// True if a non-nested ',' token was found.
        /// </summary>
        public bool HasUnparentedComma
        {
            get { return _HasUnparentedComma; }
            set
            {
                if (_HasUnparentedComma == value)
                    return;
                _HasUnparentedComma = value;
            }
        }

        /// <summary>
        /// True if a non-nested '{' token was found.
        /// </summary>
        public bool HasUnparentedCurlyBraceOpen
        {
            get { return _HasUnparentedCurlyBraceOpen; }
            set
            {
                if (_HasUnparentedCurlyBraceOpen == value)
                    return;
                _HasUnparentedCurlyBraceOpen = value;
            }
        }

        /// <summary>
        /// True if the 'operator' keyword was found.
        /// </summary>
        public bool HasOperatorKeyword
        {
            get { return _HasOperatorKeyword; }
            set
            {
                if (_HasOperatorKeyword == value)
                    return;
                _HasOperatorKeyword = value;
            }
        }

        /// <summary>
        /// True if an anonymous method expression was found.
        /// </summary>
        public bool HasAnonymousMethodExpression
        {
            get { return _HasAnonymousMethodExpression; }
            set
            {
                if (_HasAnonymousMethodExpression == value)
                    return;
                _HasAnonymousMethodExpression = value;
            }
        }

        /// <summary>
        /// the token stream position of the '=' token.
        /// </summary>
        public int EqualsPos
        {
            // Stays -1 until something assigns it, so -1 means no '=' position.
            get { return _EqualsPos; }
            set
            {
                if (_EqualsPos == value)
                    return;
                _EqualsPos = value;
            }
        }

        /// <summary>
        /// the token stream position of the '(' token.
        /// </summary>
        public int ParenPos
        {
            // Stays -1 until something assigns it, so -1 means no '(' position.
            get { return _ParenPos; }
            set
            {
                if (_ParenPos == value)
                    return;
                _ParenPos = value;
            }
        }

        /// <summary>
        /// number of tokens on the left side
        /// </summary>
        public int LeftSideTokenCount
        {
            // Defaults to 0 and is never derived here. It holds whatever AnalyzeQueue or a caller
            // last stored.
            get { return _LeftSideTokenCount; }
            set
            {
                if (_LeftSideTokenCount == value)
                    return;
                _LeftSideTokenCount = value;
            }
        }

        /// <summary>
        /// True if the last token is a ':'.
        /// </summary>
        public bool LastTokenIsColon
        {
            // Like every flag here, it stays false until set. It is not cleared when a new queue
            // is accepted.
            get { return _LastTokenIsColon; }
            set
            {
                if (_LastTokenIsColon == value)
                    return;
                _LastTokenIsColon = value;
            }
        }
    }
}
