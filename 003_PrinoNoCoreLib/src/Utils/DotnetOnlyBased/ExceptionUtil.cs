/*
 * Follows InnerException from the given exception for at most maxDepth steps and returns the
 * deepest exception reached. For a chain A, B, C with maxDepth 1, that is B.
 */
using System;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class ExceptionUtil
    {
        public static Exception GetBaseException(AggregateException exception, int maxDepth = 10)
        {
            var inner = exception as Exception;
            
            for (var i = 0; i < maxDepth; i++)
            {
                if (inner?.InnerException == null) break;

                inner = inner.InnerException;
            }
            
            return inner;
        }
    }
}
