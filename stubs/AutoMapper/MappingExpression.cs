// Part of the stand-in for the old static AutoMapper API (see Mapper.cs).
extern alias RealAutoMapper;

using System;
using Real = RealAutoMapper::AutoMapper;

namespace AutoMapper
{
    internal class MappingExpression<TSource, TDestination> : IMappingExpression<TSource, TDestination>
    {
        private Func<TSource, TDestination> _converter;

        public void ConvertUsing(Func<TSource, TDestination> mappingFunction)
        {
            _converter = mappingFunction;
            Mapper.Reset();
        }

        internal void Apply(Real.IMapperConfigurationExpression configuration)
        {
            var map = configuration.CreateMap<TSource, TDestination>();
            var converter = _converter;
            if (converter != null)
            {
                map.ConvertUsing((source, destination) => converter(source));
            }
        }
    }
}
