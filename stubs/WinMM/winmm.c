/* Stand-in for Windows' WinMM.dll PlaySound (Dbasic.Other.Sound calls it), which this machine lacks.
   A sound device is not rebuilt: it says on standard error which file it was asked to play with which
   flags, and returns true. Mono loads it in WinMM.dll's place through B4PDesktop.exe.config's dllmap. */
#include <stdio.h>

int PlaySound(const char *fname, int mod, int flag)
{
    fprintf(stderr, "PlaySound: %s flags 0x%x\n", fname ? fname : "(null)", flag);
    fflush(stderr);
    return 1;
}
