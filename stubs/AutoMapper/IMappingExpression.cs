// Part of the stand-in for the old static AutoMapper API (see Mapper.cs).
using System;

namespace AutoMapper
{
    public interface IMappingExpression<TSource, TDestination>
    {
        void ConvertUsing(Func<TSource, TDestination> mappingFunction);
    }
}
