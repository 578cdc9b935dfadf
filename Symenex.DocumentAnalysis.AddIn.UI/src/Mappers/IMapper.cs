/*
 * Generic mapping contract: map one object, map a list, or fill an existing target passed by ref.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    public interface IMapper<TFrom, TTo>
    {
        TTo Map(TFrom instance);
        List<TTo> Map(List<TFrom> instances);
        void Map(TFrom from, ref TTo to);
    }
}
