// Stand-in for the static API of the old AutoMapper versions that the parts were written against
// (Mapper.CreateMap<S, D>(), IMappingExpression<S, D>.ConvertUsing(...), Mapper.Map<T>(object)).
// It only records the maps; the mapping itself is handed on to the AutoMapper 8.0.0 package.
extern alias RealAutoMapper;

using System;
using System.Collections.Generic;
using System.Linq;
using Real = RealAutoMapper::AutoMapper;

namespace AutoMapper
{
    public static class Mapper
    {
        private static readonly object Locker = new object();
        private static readonly Dictionary<Tuple<Type, Type>, Action<Real.IMapperConfigurationExpression>> Maps =
            new Dictionary<Tuple<Type, Type>, Action<Real.IMapperConfigurationExpression>>();
        private static Real.IMapper _mapper;

        public static IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>()
        {
            var expression = new MappingExpression<TSource, TDestination>();
            lock (Locker)
            {
                Maps[Tuple.Create(typeof(TSource), typeof(TDestination))] = expression.Apply;
                _mapper = null;
            }
            return expression;
        }

        public static TDestination Map<TDestination>(object source)
        {
            if (source == null)
            {
                return default(TDestination);
            }
            return GetMapper().Map<TDestination>(source);
        }

        /// <summary>
        /// Unlike AutoMapper's static Reset, which clears the configuration, this keeps the
        /// recorded maps and only drops the built mapper.
        /// </summary>
        internal static void Reset()
        {
            lock (Locker)
            {
                _mapper = null;
            }
        }

        private static Real.IMapper GetMapper()
        {
            lock (Locker)
            {
                if (_mapper == null)
                {
                    var maps = Maps.Values.ToArray();
                    _mapper = new Real.MapperConfiguration(cfg =>
                    {
                        foreach (var map in maps)
                        {
                            map(cfg);
                        }
                    }).CreateMapper();
                }
                return _mapper;
            }
        }
    }
}
