// How LGameLesson opens a lesson.
public enum LessonMode
{
    CREATE,
    EDIT,
    DETAIL,
    VIEW_ONLY
}
