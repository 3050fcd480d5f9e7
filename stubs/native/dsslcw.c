/*
 * Stands in for the licence library dsslcw.dll on Linux/Mono. It always refuses: it lets LAService (002), the
 * License Account Console (003) and the System Configuration Program (006) load it and run, but its licence check
 * never accepts a key and it grants no trial (its trial check reports the trial over, with no days left).
 * Loaded through the kernel32 stand-in's LoadLibrary("dsslcw.dll"); entry points by ordinal, as the callers ask
 * them: 35 hands out the licence check; 59 (002, 003) and 65 (006) hand out the trial functions by number.
 */
#include <stddef.h>

#define TRIAL_OVER_59 0x80040210u /* LAControlThread's (002) FreeTrialResult.TrialOver */
#define TRIAL_OVER_65 0x80040010u /* MTMainForm's (006) FreeTrialResult.TrialOver */
#define TRIAL_DAYS 60             /* the callers take more than 59 elapsed days as the trial's end */

/* CheckLicense(byte[] key): the key is never accepted. */
static int check_license(const unsigned char *buf)
{
    (void)buf;
    return 0;
}

/* Trial check (function number 0): no trial is granted. */
static int free_trial_check_59(void)
{
    return (int)TRIAL_OVER_59;
}

static int free_trial_check_65(void)
{
    return (int)TRIAL_OVER_65;
}

/* Trial days left (function number 9): none. */
static int free_trial_last_date(int *days)
{
    *days = 0;
    return 0;
}

/* Trial days elapsed (function number 13): the whole trial. */
static int free_trial_elapsed_days(int *days)
{
    *days = TRIAL_DAYS;
    return 0;
}

/* Install date (function number 11, seconds since 1970): no trial was installed, none is known. */
static int install_date(long long *date)
{
    *date = 0;
    return 0;
}

/* Ordinal 35 (GetFunction): hands out the licence check. */
int ordinal_35(void **api)
{
    *api = (void *)&check_license;
    return 0;
}

/* The trial functions by number, with the trial check given; any other number gives none. */
static void *trial_function(unsigned int funcNum, void *check)
{
    switch (funcNum) {
    case 0: return check;
    case 9: return (void *)&free_trial_last_date;
    case 11: return (void *)&install_date;
    case 13: return (void *)&free_trial_elapsed_days;
    default: return NULL;
    }
}

/* Ordinal 59 (trial functions by number, as 002 and 003 ask them). */
int ordinal_59(unsigned int funcNum, void **api)
{
    *api = trial_function(funcNum, (void *)&free_trial_check_59);
    return 0;
}

/* Ordinal 65 (trial functions by number, as 006 asks them). */
int ordinal_65(unsigned int funcNum, void **api)
{
    *api = trial_function(funcNum, (void *)&free_trial_check_65);
    return 0;
}
