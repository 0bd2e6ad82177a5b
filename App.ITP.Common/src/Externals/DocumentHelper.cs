/*
 * Defines a delegate that yields a document and reports an error through an out value.
 */
namespace App.ITP.Common.Externals
{
    public class DocumentHelper
    {
        public delegate TResult DocumentFunction<TResult>(out TResult error);
    }
}
