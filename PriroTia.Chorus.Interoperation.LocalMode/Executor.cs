using System;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// A class used to execute process for a method with parameter and return.
    /// </summary>
    /// <typeparam name="TParameter">Type of parameter of the method.</typeparam>
    /// <typeparam name="TReturn">Type of return of the method.</typeparam>
    public abstract class Executor<TParameter, TReturn> : PriroTia.Chorus.InteroperationBaseline.Executor<TParameter, TReturn>
    {
        /// <summary>
        /// Creates an executor.
        /// </summary>
        protected Executor()
        {
        }
    }

    /// <summary>
    /// A class used to execute process for a method with parameter but void.
    /// </summary>
    /// <typeparam name="TParameter">Type of parameter of the method.</typeparam>
    public abstract class Executor<TParameter> : PriroTia.Chorus.InteroperationBaseline.Executor<TParameter>
    {
        /// <summary>
        /// Creates an executor.
        /// </summary>
        protected Executor()
        {
        }
    }
}
